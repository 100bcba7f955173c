namespace ElreRa.Employee.GrpcClient.Authentication;

/// <summary>
/// 连接类型
/// </summary>
public enum EmployeeAuthenticationConnectionType
{
    /// <summary>
    /// Http
    /// </summary>
    Http,
    
    /// <summary>
    /// Grpc
    /// </summary>
    Grpc,
}
