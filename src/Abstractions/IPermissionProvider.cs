using ElreRa.Employee.Abstractions;

namespace ElreRa.Employee.GrpcClient.Abstractions;

/// <summary>
/// 权限管理接口
/// </summary>
public interface IPermissionProvider
{
    /// <summary>
    /// 接口权限
    /// </summary>
    /// <param name="serviceEndpointPermission"></param>
    /// <returns></returns>
    Task PutServiceEndpointPermissionAsync(IServiceEndpointPermission serviceEndpointPermission);
}
