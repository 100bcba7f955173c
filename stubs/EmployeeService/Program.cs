// Stand-in for the company's employee service (not available here): one cleartext HTTP/2 port for
// its gRPC services and its HTTP API, answering from the data file.
using Yangtao.Hosting.GrpcCore.Options;

namespace ElreRa.Employee.Service;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        var store = new EmployeeStore(Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["DataFile"] ?? "employees.json"));
        builder.Services.AddSingleton(store);
        builder.Services.AddSingleton(builder.Configuration.GetSection("AesSign").Get<AesSignOptions>() ?? new AesSignOptions());
        // The employee, permission and authentication services are called with an AES signature.
        builder.Services.AddGrpc()
            .AddServiceOptions<EmployeeGrpcService>(o => o.Interceptors.Add<AesSignInterceptor>())
            .AddServiceOptions<PermissionGrpcService>(o => o.Interceptors.Add<AesSignInterceptor>())
            .AddServiceOptions<AuthenticationGrpcService>(o => o.Interceptors.Add<AesSignInterceptor>());

        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            store.Requests.Enqueue(context.Request.Path);
            await next();
        });

        app.MapGrpcService<EmployeeGrpcService>();
        app.MapGrpcService<PermissionGrpcService>();
        app.MapGrpcService<SystemLogGrpcService>();
        app.MapGrpcService<AuthenticationGrpcService>();
        app.MapGrpcService<AuthorizationGrpcService>();

        app.MapGet("/api/v1/Authentication", (HttpRequest request) =>
            store.FindByToken(request.Headers.Authorization) is { } employee ? Results.Ok(employee.ToModel()) : Results.Unauthorized());
        app.MapGet("/api/v1/Authorization", (HttpRequest request, string? endpoint) =>
            store.IsAllowed(request.Headers.Authorization, endpoint) ? Results.Ok() : Results.StatusCode(StatusCodes.Status403Forbidden));
        app.MapPost("/api/v1/SystemLog/ActionLog", (ActionLog actionLog) =>
        {
            store.AddActionLog(actionLog);
            return Results.Ok();
        });

        app.Run();
    }
}
