/*
 * Resolves the authentication, authorization and system-log roles, each to the registered
 * implementation whose connection type equals the configured EmployeeAuthenticationConnectionType.
 * The three Create methods follow one pattern: they enumerate every registration of the interface,
 * take the first match and throw when none matches. This lets Http and Grpc implementations be
 * registered side by side while the options decide which one the handler and the filters receive.
 */
using ElreRa.Employee.GrpcClient.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace ElreRa.Employee.GrpcClient.Authentication;

/// <summary>
/// 认证连接工厂类
/// </summary>
internal class AuthenticationConnectionFactory : IAuthenticationConnectionFactory
{
    private readonly EmployeeAuthenticationOptions _options;
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// 连接工厂
    /// </summary>
    /// <returns></returns>
    public AuthenticationConnectionFactory(IOptions<EmployeeAuthenticationOptions> options,
        IServiceProvider serviceProvider)
    {
        // The value is captured once here, so every Create call on this instance compares against
        // the same connection type.
        _options = options.Value;
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// 创建员工认证连接对象
    /// </summary>
    /// <returns></returns>
    public IEmployeeAuthenticationProvider CreateEmployeeAuthenticationProvider()
    {
        // For example, with Http and Grpc providers registered and the type left at its Grpc
        // default, the Grpc one is returned; among several matches the first enumerated wins.
        var connection = _serviceProvider.GetServices<IEmployeeAuthenticationProvider>()
            .FirstOrDefault(a => a.EmployeeGrpcClientConnectionType == _options.EmployeeAuthenticationConnectionType);
        return connection ??
               throw new Exception(
                   $"Not found {nameof(IEmployeeAuthenticationProvider)} for {_options.EmployeeAuthenticationConnectionType} the realize.");
    }

    public IEmployeeAuthorizationProvider CreateEmployeeAuthorizationProvider()
    {
        var connection = _serviceProvider.GetServices<IEmployeeAuthorizationProvider>()
            .FirstOrDefault(a => a.EmployeeGrpcClientConnectionType == _options.EmployeeAuthenticationConnectionType);
        return connection ??
               throw new Exception(
                   $"Not found {nameof(IEmployeeAuthorizationProvider)} for {_options.EmployeeAuthenticationConnectionType} the realize.");
    }

    public ISystemLogProvider CreateSystemLogProvider()
    {
        var connection = _serviceProvider.GetServices<ISystemLogProvider>()
            .FirstOrDefault(a => a.EmployeeGrpcClientConnectionType == _options.EmployeeAuthenticationConnectionType);
        return connection ??
               throw new Exception(
                   $"Not found {nameof(ISystemLogProvider)} for {_options.EmployeeAuthenticationConnectionType} the realize.");
    }
}
