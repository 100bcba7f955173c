/*
 * Exercises the signed lookup client directly, the example's HTTP lookup API, and the registration
 * of endpoint permissions. The first test builds its own client container against the running
 * employee service. The others go through the example host, so this service's permissions are
 * already registered by its hosted service when they run.
 */
using System.Net;
using ElreRa.Employee.Abstractions;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Example;
using Grpc.Core;
using Microsoft.Extensions.DependencyInjection;
using Yangtao.Hosting.GrpcCore.Options;

namespace ElreRa.Employee.GrpcClient.Tests;

/// <summary>
/// The signed employee and permission clients.
/// </summary>
[Collection("Service")]
public class EmployeeLookupTests
{
    private readonly ServiceFixture _fixture;

    public EmployeeLookupTests(ServiceFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task SignedClient_LooksUp_WrongKeyIsRefused()
    {
        // The client takes the service's own IV, so the two providers built below differ only in
        // their key.
        var aes = _fixture.ServiceServices.GetRequiredService<AesSignOptions>();
        // A fresh container per call gives each provider its own key, and nothing is shared with
        // the example app.
        IEmployeeProvider CreateProvider(string? key) => new ServiceCollection()
            .AddEmployeeGrpcClient(o => { o.Endpoint = _fixture.ServiceUrl; o.AesIv = aes.Iv; o.AesSecurityKey = key; })
            .BuildServiceProvider().GetRequiredService<IEmployeeProvider>();

        var identity = await CreateProvider(aes.SecurityKey).GetEmployeeIdentityAsync("E001");
        Assert.Equal("Wang Fang", identity!.EmployeeName);

        // A wrong 32-character key still yields a signature, but the service's interceptor refuses
        // it. The caller sees an RpcException with Unauthenticated status rather than an empty
        // result.
        var refused = await Assert.ThrowsAsync<RpcException>(() => CreateProvider(new string('x', 32)).GetEmployeeIdentityAsync("E001"));
        Assert.Equal(StatusCode.Unauthenticated, refused.StatusCode);
    }

    [Fact]
    public async Task Lookups_GiveFieldsAndDepartments_LeaveUnknownOut()
    {
        // The admin token keeps permission checks out of the way of these lookups.
        var client = _fixture.CreateClient("admin-token");
        var employee = await ServiceFixture.GetJsonAsync(client, "/api/Employee/E002");
        Assert.Equal("Li Lei", (string?)employee["employeeName"]);
        // This is the second department entry, compared as raw JSON, so the field names and their
        // order are fixed.
        Assert.Equal("{\"employeeId\":\"E002\",\"departmentPositionId\":\"P03\",\"departmentPosition\":\"Member\",\"departmentId\":\"D03\",\"departmentName\":\"Support\"}",
            employee["departments"]![1]!.ToJsonString());

        // The unknown id X between two known ones is dropped, and the others keep request order.
        // This follows from the service skipping ids it cannot find.
        var employees = (await ServiceFixture.GetJsonAsync(client, "/api/Employee?ids=E001&ids=X&ids=E002")).AsArray();
        Assert.Equal(new[] { "E001", "E002" }, employees.Select(a => (string?)a!["employeeId"]));
        Assert.Single(employees[0]!["departments"]!.AsArray());

        var identity = await ServiceFixture.GetJsonAsync(client, "/api/Employee/E001/Identity");
        Assert.Equal(("Director", "wang.fang@example.com", true), ((string?)identity["jobPosition"], (string?)identity["email"], (bool)identity["isAdmin"]!));
        var identities = (await ServiceFixture.GetJsonAsync(client, "/api/Employee/Identities?ids=X&ids=E002")).AsArray();
        Assert.Equal("E002", (string?)Assert.Single(identities)!["employeeId"]);

        // For a single lookup the service returns an employee with an empty id instead of an
        // error, yet the example answers 404, so that empty result counts as not found.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Employee/X")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Employee/X/Identity")).StatusCode);

        // With no ids the example returns an empty list without calling GetEmployees on the
        // service, which the cleared path log shows.
        _fixture.Store.Requests.Clear();
        Assert.Empty((await ServiceFixture.GetJsonAsync(client, "/api/Employee")).AsArray());
        Assert.DoesNotContain(_fixture.Store.Requests, a => a.Contains("GetEmployees"));
    }

    [Fact]
    public async Task EndpointPermissions_AreRegistered_EmptyOnesThrowBeforeAnyCall()
    {
        // Reading the example's services starts its host, so its hosted registration has already
        // stored this service's endpoints before the store is read.
        var permissionProvider = _fixture.ExampleServices().GetRequiredService<IPermissionProvider>();
        var registered = _fixture.Store.Permissions[EndpointPermissionRegistration.Service];
        Assert.Equal(4, registered.EndpointPermissions.Count);
        Assert.Equal("Employee/GetEmployee", registered.EndpointPermissions[0].Endpoint);
        Assert.Equal("employee:query", registered.EndpointPermissions[0].Permissions.Single().PermissionKey);

        _fixture.Store.Requests.Clear();
        // Operation type is used so this entry can be told apart from the Query entries registered
        // at start.
        var permission = new EndpointPermission("Employee/GetEmployee", new IPermission[] { new Permission("employee:query", PermissionType.Operation) });
        // An empty service name and an empty endpoint list both throw ArgumentException. The path
        // log stays empty, so the client rejects them before sending any request.
        await Assert.ThrowsAsync<ArgumentException>(() => permissionProvider.PutServiceEndpointPermissionAsync(new ServiceEndpointPermission("", new[] { permission })));
        await Assert.ThrowsAsync<ArgumentException>(() => permissionProvider.PutServiceEndpointPermissionAsync(new ServiceEndpointPermission("Other", Array.Empty<IEndpointPermission>())));
        Assert.Empty(_fixture.Store.Requests);

        await permissionProvider.PutServiceEndpointPermissionAsync(new ServiceEndpointPermission("Other", new[] { permission }));
        // The stored type for Operation compares equal to 1. The Other entry stays in the shared
        // store for the rest of the collection.
        Assert.Equal(1, _fixture.Store.Permissions["Other"].EndpointPermissions[0].Permissions[0].PermissionType);
    }
}
