/*
 * Drives the example app over HTTP with different Authorization headers. The request paths that
 * the employee service records show which transport checked the token.
 */
using System.Net;
using ElreRa.Employee.GrpcClient.Authentication;

namespace ElreRa.Employee.GrpcClient.Tests;

/// <summary>
/// The token of a request is checked over the configured transport, and the
/// principal tells who is signed in.
/// </summary>
[Collection("Service")]
public class AuthenticationTests
{
    private readonly ServiceFixture _fixture;

    public AuthenticationTests(ServiceFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// Each case names the path the chosen transport must hit and the other transport's path, which
    /// must stay unused. The gRPC path is the full method name and the HTTP path is the REST route.
    /// </summary>
    [Theory]
    [InlineData(EmployeeAuthenticationConnectionType.Grpc, "/elrera.employee.providers.ElreRaEmployeeAuthenticationGrpcProvider/Authentication", "/api/v1/Authentication")]
    [InlineData(EmployeeAuthenticationConnectionType.Http, "/api/v1/Authentication", "/elrera.employee.providers.ElreRaEmployeeAuthenticationGrpcProvider/Authentication")]
    public async Task Token_IsCheckedOverConfiguredTransport(EmployeeAuthenticationConnectionType type, string usedPath, string unusedPath)
    {
        // The path log belongs to the one service shared by the whole collection, so earlier
        // tests' calls would pass the Contains check or fail the DoesNotContain check if it were
        // not cleared here.
        _fixture.Store.Requests.Clear();

        var me = await ServiceFixture.GetJsonAsync(_fixture.CreateClient("employee-token", type), "/api/Employee/Me");
        Assert.Equal("E002", (string?)me["employee"]!["employeeId"]);
        Assert.Contains(usedPath, _fixture.Store.Requests);
        Assert.DoesNotContain(unusedPath, _fixture.Store.Requests);

        // An unrecognised token and a missing header both end as 401 from the example, while Ping
        // answers with no token at all.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _fixture.CreateClient("unknown-token", type).GetAsync("/api/Employee/Me")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _fixture.CreateClient(null, type).GetAsync("/api/Employee/Me")).StatusCode);
        Assert.Equal("pong", await _fixture.CreateClient(null, type).GetStringAsync("/api/Employee/Ping"));
    }

    [Fact]
    public async Task WhoAmI_GivesSignedInEmployeeAndIsAdmin()
    {
        // A value carrying the Bearer scheme prefix resolves to its employee just as the bare
        // tokens used elsewhere do.
        var admin = await ServiceFixture.GetJsonAsync(_fixture.CreateClient("Bearer admin-token"), "/api/Employee/Me");
        Assert.Equal("E001", (string?)admin["employee"]!["employeeId"]);
        Assert.True((bool)admin["isAdmin"]!);

        var employee = await ServiceFixture.GetJsonAsync(_fixture.CreateClient("employee-token"), "/api/Employee/Me");
        // Compared as raw JSON, so this fixes the property names and their order, including the
        // isAdmin field nested in the employee as well as the top-level one.
        Assert.Equal("{\"employeeId\":\"E002\",\"jobPosition\":\"Engineer\",\"employeeName\":\"Li Lei\",\"mobile\":\"13800000002\",\"email\":\"li.lei@example.com\",\"isAdmin\":false}",
            employee["employee"]!.ToJsonString());
        Assert.False((bool)employee["isAdmin"]!);
    }
}
