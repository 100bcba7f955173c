namespace ElreRa.Employee.GrpcClient.Abstractions;

/// <summary>
/// 员工授权服务
/// </summary>
internal interface IEmployeeAuthorizationProvider : IAuthenticationConnection
{
    /// <summary>
    /// 判断员工是否拥有指定接口权限
    /// </summary>
    /// <param name="endpoint"></param>
    /// <returns></returns>
    Task<bool> AuthorizationAsync(string endpoint);
}
