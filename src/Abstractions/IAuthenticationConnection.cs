using ElreRa.Employee.GrpcClient.Authentication;

namespace ElreRa.Employee.GrpcClient.Abstractions;

/// <summary>
/// 认证连接
/// </summary>
internal interface IAuthenticationConnection
{
    /// <summary>
    /// 连接类型
    /// </summary>
    EmployeeAuthenticationConnectionType EmployeeGrpcClientConnectionType { get; }
}
