// Stand-in for the company's employee service (not available here): the five gRPC services,
// answering from the data file.
using ElreRa.Employee.Grpc.Providers;
using ElreRa.Employee.GrpcModels;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Yangtao.Hosting.GrpcCore;
using Yangtao.Hosting.GrpcCore.Options;

namespace ElreRa.Employee.Service;

/// <summary>
/// Refuses a call whose AES signature is missing or wrong.
/// </summary>
public class AesSignInterceptor : Interceptor
{
    private readonly AesSignOptions _options;

    public AesSignInterceptor(AesSignOptions options)
    {
        _options = options;
    }

    public override Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context,
        UnaryServerMethod<TRequest, TResponse> continuation)
    {
        if (!AesSign.VerifySign(context.RequestHeaders.GetValue(AesSign.HeaderName), _options))
            throw new RpcException(new Status(StatusCode.Unauthenticated, "Missing or wrong AES signature."));
        return continuation(request, context);
    }
}

/// <summary>
/// Employee lookups; an unknown id gives an employee with an empty id, and is left out of lists.
/// </summary>
public class EmployeeGrpcService : ElreRaEmployeeGrpcProvider.ElreRaEmployeeGrpcProviderBase
{
    private readonly EmployeeStore _store;

    public EmployeeGrpcService(EmployeeStore store)
    {
        _store = store;
    }

    public override Task<EmployeeModel> GetEmployeeIdentity(EmployeeIdRequest request, ServerCallContext context) =>
        Task.FromResult(_store.FindById(request.EmployeeId)?.ToModel() ?? new EmployeeModel());

    public override Task<EmployeeIdentitiesResponse> GetEmployeeIdentities(EmployeeIdsRequest request, ServerCallContext context)
    {
        var response = new EmployeeIdentitiesResponse();
        response.Employees.AddRange(request.EmployeeIds.Select(_store.FindById).OfType<EmployeeData>().Select(a => a.ToModel()));
        return Task.FromResult(response);
    }

    public override Task<EmployeeResponse> GetEmployee(EmployeeIdRequest request, ServerCallContext context) =>
        Task.FromResult(_store.FindById(request.EmployeeId)?.ToResponse() ?? new EmployeeResponse { Employee = new EmployeeModel() });

    public override Task<EmployeesResponse> GetEmployees(EmployeeIdsRequest request, ServerCallContext context)
    {
        var response = new EmployeesResponse();
        response.Employees.AddRange(request.EmployeeIds.Select(_store.FindById).OfType<EmployeeData>().Select(a => a.ToResponse()));
        return Task.FromResult(response);
    }
}

/// <summary>
/// Keeps each service's endpoint permissions.
/// </summary>
public class PermissionGrpcService : ElreRaEmployeePermissionGrpcProvider.ElreRaEmployeePermissionGrpcProviderBase
{
    private readonly EmployeeStore _store;

    public PermissionGrpcService(EmployeeStore store)
    {
        _store = store;
    }

    public override Task<Empty> PutServiceEndpointPermission(ServiceEndpointPermissionRequest request, ServerCallContext context)
    {
        _store.PutPermission(request);
        return Task.FromResult(new Empty());
    }
}

/// <summary>
/// Keeps each action log.
/// </summary>
public class SystemLogGrpcService : ElreRaEmployeeSystemLogGrpcProvider.ElreRaEmployeeSystemLogGrpcProviderBase
{
    private readonly EmployeeStore _store;

    public SystemLogGrpcService(EmployeeStore store)
    {
        _store = store;
    }

    public override Task<Empty> ActionLog(ActionLogRequest request, ServerCallContext context)
    {
        _store.AddActionLog(new ActionLog(request.Module, request.ModuleName, request.Action, request.ActionName,
            DateTimeOffset.FromUnixTimeSeconds(request.ActionTime).LocalDateTime, request.ElapsedTime, request.EmployeeId,
            request.ResponseStatusCode, request.IsSuccessful));
        return Task.FromResult(new Empty());
    }
}

/// <summary>
/// A known token gives its employee; an unknown one the failure.
/// </summary>
public class AuthenticationGrpcService : ElreRaEmployeeAuthenticationGrpcProvider.ElreRaEmployeeAuthenticationGrpcProviderBase
{
    private readonly EmployeeStore _store;

    public AuthenticationGrpcService(EmployeeStore store)
    {
        _store = store;
    }

    public override Task<AuthenticationResponse> Authentication(TokenRequest request, ServerCallContext context)
    {
        var employee = _store.FindByToken(request.Token);
        return Task.FromResult(employee == null
            ? new AuthenticationResponse { ErrorMessage = "Unknown token." }
            : new AuthenticationResponse { Result = employee.ToModel() });
    }
}

/// <summary>
/// Whether the caller, by the token in its Authorization metadata, may use the endpoint.
/// </summary>
public class AuthorizationGrpcService : ElreRaEmployeeAuthorizationGrpcProvider.ElreRaEmployeeAuthorizationGrpcProviderBase
{
    private readonly EmployeeStore _store;

    public AuthorizationGrpcService(EmployeeStore store)
    {
        _store = store;
    }

    public override Task<AuthorizationResponse> Authorization(AuthorizationRequest request, ServerCallContext context) =>
        Task.FromResult(new AuthorizationResponse
        {
            AuthorizationResult = _store.IsAllowed(context.RequestHeaders.GetValue("authorization"), request.Endpoint)
        });
}
