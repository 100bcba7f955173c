/*
 * Defines permission records that implement the client's abstraction interfaces, and a hosted
 * service that sends one registration for this service when the host starts. The registration
 * lists four endpoints with their Query permissions. StartAsync returns the provider's task
 * directly, so host start waits for that call, and an exception from it surfaces from host start.
 * StopAsync does nothing.
 */
using ElreRa.Employee.Abstractions;
using ElreRa.Employee.GrpcClient.Abstractions;

namespace ElreRa.Employee.GrpcClient.Example;

public record Permission(string PermissionKey, PermissionType PermissionType) : IPermission;

public record EndpointPermission(string Endpoint, IEnumerable<IPermission> Permissions) : IEndpointPermission;

public record ServiceEndpointPermission(string Service, IEnumerable<IEndpointPermission> EndpointPermissions) : IServiceEndpointPermission;

/// <summary>
/// Registers this service's endpoint permissions with the employee service at start.
/// </summary>
public class EndpointPermissionRegistration : IHostedService
{
    /// <summary>
    /// The registration is stored under this key, and the tests read the stored permissions back by
    /// the same constant.
    /// </summary>
    public const string Service = "ElreRa.Employee.GrpcClient.Example";

    private readonly IPermissionProvider _permissionProvider;

    public EndpointPermissionRegistration(IPermissionProvider permissionProvider)
    {
        _permissionProvider = permissionProvider;
    }

    /// <summary>
    /// Both employee endpoints share one permission key and both identity endpoints share another.
    /// The tests expect four entries with Employee/GetEmployee first, so the order of this array
    /// matters.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken) =>
        _permissionProvider.PutServiceEndpointPermissionAsync(new ServiceEndpointPermission(Service, new IEndpointPermission[]
        {
            new EndpointPermission("Employee/GetEmployee", new IPermission[] { new Permission("employee:query", PermissionType.Query) }),
            new EndpointPermission("Employee/GetEmployees", new IPermission[] { new Permission("employee:query", PermissionType.Query) }),
            new EndpointPermission("Employee/GetIdentity", new IPermission[] { new Permission("identity:query", PermissionType.Query) }),
            new EndpointPermission("Employee/GetIdentities", new IPermission[] { new Permission("identity:query", PermissionType.Query) })
        }));

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
