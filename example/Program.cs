using System.Net;
using ElreRa.Employee.GrpcClient;
using ElreRa.Employee.GrpcClient.Example;
using Yangtao.Hosting.Mvc.Abstractions;

var builder = WebApplication.CreateBuilder(args);

// The employee service speaks cleartext HTTP/2 only, so every HttpClient, those of the library's
// HTTP providers included, sends HTTP/2 from the first byte instead of HTTP/1.1.
builder.Services.ConfigureHttpClientDefaults(http => http.ConfigureHttpClient(client =>
{
    client.DefaultRequestVersion = HttpVersion.Version20;
    client.DefaultVersionPolicy = HttpVersionPolicy.RequestVersionExact;
}));
builder.Services.AddEmployeeGrpcClient(options => builder.Configuration.GetSection("EmployeeGrpcClient").Bind(options));
builder.Services.AddEmployeeAuthentication(options => builder.Configuration.GetSection("EmployeeAuthentication").Bind(options));
builder.Services.AddSingleton<IApplicationDocumentProvider, ApplicationDocumentProvider>();
builder.Services.AddControllers(options => options.Filters.AddEmployeeFilter());
builder.Services.AddHostedService<EndpointPermissionRegistration>();

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();
