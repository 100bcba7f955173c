/*
 * Authenticates ASP.NET Core requests by passing the raw Authorization header value to the
 * employee authentication provider chosen by the connection factory, then turning the returned
 * employee into a claims principal. HandleAuthenticateAsync first screens out requests with no
 * endpoint, an anonymous endpoint, or a missing or empty header. Only then does it call
 * TokenValidationAsync, which does the lookup and builds the claims. An unknown token yields
 * NoResult rather than a failure, so the authorization stage decides what happens to the request.
 */
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Models;
using Yangtao.Hosting.Extensions;
using Yangtao.Hosting.GrpcCore;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using System.Text.Encodings.Web;

namespace ElreRa.Employee.GrpcClient.Authentication;

/// <summary>
/// 员工认证信息处理器
/// </summary>
internal class EmployeeAuthenticationHandler : AuthenticationHandler<EmployeeAuthenticationSchemeOptions>
{
    private readonly IAuthenticationConnectionFactory _clientConnectionFactory;

    /// <summary>
    /// 空认证成功结果
    /// </summary>
    private readonly AuthenticateResult EmptyAuthenticateSuccessResult;

    /// <summary>
    /// Token验证失败-返回结果
    /// </summary>
    private readonly TokenValidationResult TokenValidationFailedResult = new()
    {
        IsValid = false
    };

    /// <summary>
    /// 用于跳过Authentication的授权认证票据
    /// </summary>
    private readonly AuthenticationTicket AuthenticationTicket = new(new ClaimsPrincipal(), AuthenticationDefaultKeys.AuthenticationScheme);

    public EmployeeAuthenticationHandler(IOptionsMonitor<EmployeeAuthenticationSchemeOptions> options,
        ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock, IAuthenticationConnectionFactory clientConnectionFactory)
        : base(options, logger, encoder, clock)
    {
        // Built once per handler instance from a ticket with an empty ClaimsPrincipal, so
        // anonymous endpoints succeed without any identity or claims.
        EmptyAuthenticateSuccessResult = AuthenticateResult.Success(AuthenticationTicket);
        _clientConnectionFactory = clientConnectionFactory;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var endpoint = Context.GetEndpoint();
        if (endpoint == null) return AuthenticateResult.NoResult();

        var allowAnonymous = endpoint.Metadata.GetMetadata<IAllowAnonymous>();
        if (allowAnonymous != null) return EmptyAuthenticateSuccessResult;

        //获取请求头中的Token
        bool existAuthorization = Request.Headers.TryGetValue(AuthenticationDefaultKeys.Authorization, out var tokenValue);
        if (!existAuthorization) return AuthenticateResult.NoResult();

        // StringValues.ToString joins multiple header values with commas, and the whole value,
        // including any scheme prefix, is passed on unchanged as the token.
        string token = tokenValue.ToString();
        if (token.IsNullOrEmpty()) return AuthenticateResult.NoResult();
        
        var tokenValidationResult = await TokenValidationAsync(token);
        if (!tokenValidationResult.IsValid) return AuthenticateResult.NoResult();

        ClaimsPrincipal? principal = new(tokenValidationResult.ClaimsIdentity);

        var tokenValidatedContext = new EmployeeTokenValidatedContext(Context, Scheme, Options)
        {
            Principal = principal,
            SecurityToken = tokenValidationResult.SecurityToken
        };
        // Success builds a ticket from Principal, Properties and the scheme name and stores it in
        // Result, which is why Result is non-null below. SecurityToken stays null because
        // TokenValidationAsync never sets one.
        tokenValidatedContext.Success();

        return tokenValidatedContext.Result!;
    }

    /// <summary>
    /// Token验证并获取Claim
    /// </summary>
    /// <returns></returns>
    private async Task<TokenValidationResult> TokenValidationAsync(string token)
    {
        EmployeeIdentity? employee = await _clientConnectionFactory.CreateEmployeeAuthenticationProvider().AuthenticationAsync(token);
        if (employee == null) return TokenValidationFailedResult;

        // Optional fields become empty strings so that every claim is always present; IsAdmin is
        // stored through bool.ToString as "True" or "False".
        Claim[] claims = new[]
        {
            new Claim("UserId", employee.EmployeeId),
            new Claim("JobPosition", employee.JobPosition ?? string.Empty),
            new Claim("EmployeeName", employee.EmployeeName ?? string.Empty),
            new Claim("EmployeeMobile", employee.Mobile ?? string.Empty),
            new Claim("EmployeeEmail", employee.Email ?? string.Empty),
            new Claim("IsAdmin", employee.IsAdmin.ToString()),
        };

        ClaimsIdentity claimsIdentity = new(claims, AuthenticationDefaultKeys.AuthenticationType);
        return new TokenValidationResult
        {
            IsValid = true,
            ClaimsIdentity = claimsIdentity
        };
    }
}
