namespace ElreRa.Employee.GrpcClient.Authentication;

/// <summary>
/// 认证固定键
/// </summary>
internal class AuthenticationDefaultKeys
{
    /// <summary>
    /// 认证方案
    /// </summary>
    public const string AuthenticationScheme = "AdminEmployee";

    /// <summary>
    /// 请求头授权 键
    /// </summary>
    public const string Authorization = "Authorization";

    /// <summary>
    /// 认证类型
    /// </summary>
    public const string AuthenticationType = "EmployeeAuthentication";
}
