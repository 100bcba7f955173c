// Stand-in for the outside package ElreRa.Employee.Abstractions (not served): the marker attributes.
namespace ElreRa.Employee.Abstractions.Attributes;

/// <summary>
/// Skips the endpoint permission check for a controller or action.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class IgnorePermissionAttribute : Attribute
{
}

/// <summary>
/// Writes no action log for a controller or action.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class IgnoreActionLogAttribute : Attribute
{
}
