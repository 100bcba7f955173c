/*
 * Carries the validated principal and an optional security token for the employee scheme; the
 * handler calls Success on it to obtain the AuthenticateResult it returns.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;

namespace ElreRa.Employee.GrpcClient.Authentication;

/// <summary>
/// 员工授权上下文
/// </summary>
internal class EmployeeTokenValidatedContext : ResultContext<EmployeeAuthenticationSchemeOptions>
{
    /// <summary>
    /// 安全令牌接口
    /// </summary>
    public SecurityToken? SecurityToken { get; set; } = null;

    public EmployeeTokenValidatedContext(HttpContext context, AuthenticationScheme scheme, EmployeeAuthenticationSchemeOptions options)
        : base(context, scheme, options)
    {
    }
}
