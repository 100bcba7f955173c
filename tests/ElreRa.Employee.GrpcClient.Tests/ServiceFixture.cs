/*
 * Shared by every test class in the Service collection. It starts one employee service on real
 * Kestrel, and it creates example hosts lazily, one per connection type, all pointed at that
 * service. Tests clear and read the service's EmployeeStore through this fixture, so the store's
 * request, log and permission state carries over from test to test.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using ElreRa.Employee.GrpcClient.Authentication;
using ElreRa.Employee.Service;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace ElreRa.Employee.GrpcClient.Tests;

/// <summary>
/// Starts the stand-in employee service on a free loopback port, and the example against it, once
/// for each connection type.
/// </summary>
public class ServiceFixture : IDisposable
{
    private readonly WebApplicationFactory<ElreRa.Employee.Service.Program> _service;
    private readonly ConcurrentDictionary<EmployeeAuthenticationConnectionType, WebApplicationFactory<global::Program>> _examples = new();

    public ServiceFixture()
    {
        // Binding port 0 lets the OS choose a free port. The listener is stopped at once so the
        // service can bind that same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        ServiceUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();

        // UseKestrel makes the factory run a real socket server instead of the in-memory test
        // server, so the example hosts can reach the service at this URL over the network.
        _service = new WebApplicationFactory<ElreRa.Employee.Service.Program>().WithWebHostBuilder(b => b.UseSetting("urls", ServiceUrl));
        _service.UseKestrel();
        // Started eagerly, so the service is already listening before any example host starts and
        // registers its permissions.
        _service.StartServer();
    }

    public string ServiceUrl { get; }

    public IServiceProvider ServiceServices => _service.Services;

    public EmployeeStore Store => _service.Services.GetRequiredService<EmployeeStore>();

    public IServiceProvider ExampleServices(EmployeeAuthenticationConnectionType type = EmployeeAuthenticationConnectionType.Grpc) =>
        Example(type).Services;

    public HttpClient CreateClient(string? token, EmployeeAuthenticationConnectionType type = EmployeeAuthenticationConnectionType.Grpc)
    {
        // Example clients talk to the factory's in-memory server, not to a port.
        var client = Example(type).CreateClient();
        // A null token sends no Authorization header at all.
        if (token != null) client.DefaultRequestHeaders.Add("Authorization", token);
        return client;
    }

    public static async Task<JsonNode> GetJsonAsync(HttpClient client, string url) => JsonNode.Parse(await client.GetStringAsync(url))!;

    /// <summary>
    /// Each host gets the service URL for both the gRPC client and the authentication calls, and
    /// the enum name as its transport setting.
    /// </summary>
    private WebApplicationFactory<global::Program> Example(EmployeeAuthenticationConnectionType type) =>
        _examples.GetOrAdd(type, _ => new WebApplicationFactory<global::Program>().WithWebHostBuilder(b => b
            .UseSetting("EmployeeGrpcClient:Endpoint", ServiceUrl)
            .UseSetting("EmployeeAuthentication:AuthenticationUrl", ServiceUrl)
            .UseSetting("EmployeeAuthentication:EmployeeAuthenticationConnectionType", type.ToString())));

    public void Dispose()
    {
        // Example hosts are disposed first, while the service they call is still up.
        foreach (var example in _examples.Values) example.Dispose();
        _service.Dispose();
    }
}

/// <summary>
/// Tests sharing one collection run one after another, which the clearing of the shared store lists
/// relies on.
/// </summary>
[CollectionDefinition("Service")]
public class ServiceTestCollection : ICollectionFixture<ServiceFixture>
{
}
