namespace ElreRa.Employee.GrpcClient.Abstractions;

/// <summary>
/// 系统日志提供者-用于记录日志到文件
/// </summary>
internal interface ISystemLogProvider : IAuthenticationConnection
{
    /// <summary>
    /// 接口请求-记录日志到文件
    /// </summary>
    /// <param name="actionLogger"></param>
    /// <returns></returns>
    Task ActionLogAsync(ActionLogger actionLogger);
}
