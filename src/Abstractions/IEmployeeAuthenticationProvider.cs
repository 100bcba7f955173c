using ElreRa.Employee.GrpcClient.Models;

namespace ElreRa.Employee.GrpcClient.Abstractions;

/// <summary>
/// 员工授权连接信息
/// </summary>
internal interface IEmployeeAuthenticationProvider : IAuthenticationConnection
{
    /// <summary>
    /// 身份认证
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    Task<EmployeeIdentity?> AuthenticationAsync(string token);
}
