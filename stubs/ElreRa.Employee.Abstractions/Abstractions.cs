// Stand-in for the outside package ElreRa.Employee.Abstractions (not served): the interfaces the
// library and its callers use, with only the members they call.
namespace ElreRa.Employee.Abstractions;

/// <summary>
/// An employee by id and name.
/// </summary>
public interface IEmployee
{
    string EmployeeId { get; }
    string EmployeeName { get; }
}

/// <summary>
/// The identity of a signed-in or looked-up employee.
/// </summary>
public interface IEmployeeIdentity
{
    string EmployeeId { get; }
    string JobPosition { get; }
    string EmployeeName { get; }
    string Mobile { get; }
    string Email { get; }
    bool IsAdmin { get; }
}

/// <summary>
/// The departments an employee belongs to.
/// </summary>
public interface IEmployeeDepartments
{
    IEnumerable<IDepartmentEmployee> Departments { get; }
}

/// <summary>
/// A department by id and name.
/// </summary>
public interface IDepartment
{
    string DepartmentId { get; }
    string DepartmentName { get; }
}

/// <summary>
/// A department with one employee's position in it.
/// </summary>
public interface IDepartmentEmployee : IDepartment
{
    string EmployeeId { get; }
    string DepartmentPositionId { get; }
    string DepartmentPosition { get; }
}

/// <summary>
/// An employee seen from one department.
/// </summary>
public interface IEmployeeDepartment : IEmployee
{
    string DepartmentPositionId { get; }
    string DepartmentId { get; }
    string DepartmentPosition { get; }
}

/// <summary>
/// One action-log entry.
/// </summary>
public interface IActionLogger
{
    string? Module { get; }
    string? ModuleName { get; }
    string? Action { get; }
    string? ActionName { get; }
    DateTime ActionTime { get; }
    int? ElapsedTime { get; }
    string? EmployeeId { get; }
    string? ResponseStatusCode { get; }
    bool IsSuccessful { get; }
}

/// <summary>
/// The endpoint permissions one service registers.
/// </summary>
public interface IServiceEndpointPermission
{
    string Service { get; }
    IEnumerable<IEndpointPermission> EndpointPermissions { get; }
}

/// <summary>
/// The permissions of one endpoint ("Controller/Action").
/// </summary>
public interface IEndpointPermission
{
    string Endpoint { get; }
    IEnumerable<IPermission> Permissions { get; }
}

/// <summary>
/// One permission key and its type.
/// </summary>
public interface IPermission
{
    string PermissionKey { get; }
    PermissionType PermissionType { get; }
}

/// <summary>
/// Permission type; travels as its integer value.
/// </summary>
public enum PermissionType
{
    Query,
    Operation
}
