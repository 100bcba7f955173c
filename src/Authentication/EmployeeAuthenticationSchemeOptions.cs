using Microsoft.AspNetCore.Authentication;

namespace ElreRa.Employee.GrpcClient.Authentication;

/// <summary>
/// 员工认证选项
/// </summary>
internal class EmployeeAuthenticationSchemeOptions : AuthenticationSchemeOptions
{

}
