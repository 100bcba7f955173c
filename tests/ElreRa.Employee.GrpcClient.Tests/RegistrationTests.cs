using ElreRa.Employee.GrpcClient;
using Microsoft.Extensions.DependencyInjection;

namespace ElreRa.Employee.GrpcClient.Tests;

/// <summary>
/// At startup, an empty service address is refused before anything is registered.
/// </summary>
public class RegistrationTests
{
    [Fact]
    public void EmptyEndpointOrAuthenticationUrl_Throws()
    {
        var services = new ServiceCollection();
        Assert.Throws<ArgumentException>(() => services.AddEmployeeGrpcClient(o => o.Endpoint = ""));
        Assert.Throws<ArgumentException>(() => services.AddEmployeeAuthentication(o => o.AuthenticationUrl = ""));
        Assert.Empty(services);
    }
}
