/*
 * Checks the example's authorization and action-log behaviour by watching the employee service's
 * store: which request paths it received and which action logs it kept. Each theory runs once per
 * transport, so the fixture starts a separate example host for gRPC and for HTTP.
 */
using System.Net;
using ElreRa.Employee.GrpcClient.Authentication;

namespace ElreRa.Employee.GrpcClient.Tests;

/// <summary>
/// Endpoint permissions are asked, and action logs sent, over the configured
/// transport.
/// </summary>
[Collection("Service")]
public class FilterTests
{
    private readonly ServiceFixture _fixture;

    public FilterTests(ServiceFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// Paths are matched against the recorded ones as exact strings, so the trailing slash on the
    /// HTTP path is part of the expectation.
    /// </summary>
    [Theory]
    [InlineData(EmployeeAuthenticationConnectionType.Grpc, "/elrera.employee.providers.ElreRaEmployeeAuthorizationGrpcProvider/Authorization")]
    [InlineData(EmployeeAuthenticationConnectionType.Http, "/api/v1/Authorization/")]
    public async Task Permission_AdminPasses_OthersAreAskedFor(EmployeeAuthenticationConnectionType type, string path)
    {
        _fixture.Store.Requests.Clear();
        var admin = _fixture.CreateClient("admin-token", type);
        // The admin gets the list without the authorization endpoint being asked at all.
        Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync("/api/Employee?ids=E001")).StatusCode);
        Assert.DoesNotContain(path, _fixture.Store.Requests);

        var employee = _fixture.CreateClient("employee-token", type);
        // A non-admin's allowed call is checked remotely, so the authorization path now appears.
        Assert.Equal(HttpStatusCode.OK, (await employee.GetAsync("/api/Employee/E001")).StatusCode);
        Assert.Contains(path, _fixture.Store.Requests);
        // The example answers a refusal with 403 and a fixed text body.
        var forbidden = await employee.GetAsync("/api/Employee?ids=E001");
        Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
        Assert.Equal("无权限访问", await forbidden.Content.ReadAsStringAsync());
        // A refusal on one endpoint does not carry over to other calls from the same client.
        Assert.Equal(HttpStatusCode.OK, (await employee.GetAsync("/api/Employee/Me")).StatusCode);
    }

    [Theory]
    [InlineData(EmployeeAuthenticationConnectionType.Grpc, "/elrera.employee.providers.ElreRaEmployeeSystemLogGrpcProvider/ActionLog")]
    [InlineData(EmployeeAuthenticationConnectionType.Http, "/api/v1/SystemLog/ActionLog")]
    public async Task ActionLog_OneEntryPerLoggedAction(EmployeeAuthenticationConnectionType type, string path)
    {
        var employee = _fixture.CreateClient("employee-token", type);
        // Both shared lists are cleared so the counts below start from zero.
        _fixture.Store.ActionLogs.Clear();
        _fixture.Store.Requests.Clear();

        await employee.GetStringAsync("/api/Employee/E001");
        var log = Assert.Single(_fixture.Store.ActionLogs);
        // The response status is kept as the text 200, not a number.
        Assert.Equal(("Employee", "Employees", "GetEmployee", "One employee with departments", "E002", "200", true),
            (log.Module, log.ModuleName, log.Action, log.ActionName, log.EmployeeId, log.ResponseStatusCode, log.IsSuccessful));
        // On the gRPC path the service turns Unix seconds into local time, so a minute either side
        // of the local clock allows for the lost fraction of a second.
        Assert.InRange(log.ActionTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.Contains(path, _fixture.Store.Requests);

        // The forbidden call is still logged, as 403 and unsuccessful.
        await employee.GetAsync("/api/Employee?ids=E001");
        Assert.Equal(2, _fixture.Store.ActionLogs.Count);
        var forbidden = _fixture.Store.ActionLogs.Last();
        Assert.Equal(("GetEmployees", "403", false), (forbidden.Action, forbidden.ResponseStatusCode, forbidden.IsSuccessful));

        // Neither the identities call nor the tokenless Ping adds a log, so the count stays at
        // two.
        await employee.GetStringAsync("/api/Employee/Identities?ids=E001");
        await _fixture.CreateClient(null, type).GetStringAsync("/api/Employee/Ping");
        Assert.Equal(2, _fixture.Store.ActionLogs.Count);
    }
}
