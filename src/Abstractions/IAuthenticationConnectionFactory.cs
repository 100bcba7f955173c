namespace ElreRa.Employee.GrpcClient.Abstractions;

/// <summary>
/// 认证连接工厂
/// </summary>
internal interface IAuthenticationConnectionFactory
{
    /// <summary>
    /// 创建员工认证连接对象
    /// </summary>
    /// <returns></returns>
    IEmployeeAuthenticationProvider CreateEmployeeAuthenticationProvider();

    /// <summary>
    /// Selects by the same configured connection type as authentication.
    /// </summary>
    IEmployeeAuthorizationProvider CreateEmployeeAuthorizationProvider();

    /// <summary>
    /// Selects the system-log provider by the same configured connection type.
    /// </summary>
    ISystemLogProvider CreateSystemLogProvider();
}
