namespace ElreRa.Employee.GrpcClient.Authentication;

/// <summary>
/// 员工验证配置类
/// </summary>
public class EmployeeAuthenticationOptions:AesSignBase
{
    /// <summary>
    /// 验证接口
    /// </summary>
    public string AuthenticationUrl { get; set; }

    /// <summary>
    /// 员工认证连接类型
    /// </summary>
    public EmployeeAuthenticationConnectionType EmployeeAuthenticationConnectionType { get; set; } =
        EmployeeAuthenticationConnectionType.Grpc;
}
