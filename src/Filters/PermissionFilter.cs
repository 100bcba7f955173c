/*
 * Decides, before each action runs, whether the current employee may call it. Admins pass
 * outright. For everyone else, anonymous or IgnorePermission endpoints are allowed, and for any
 * other endpoint the controller/action path is sent to the authorization provider picked by the
 * connection factory. A false answer sets a forbid result, which stops the action from running.
 */
using ElreRa.Employee.Abstractions.Attributes;
using ElreRa.Employee.GrpcClient.Abstractions;
using Yangtao.Hosting.Mvc.HttpResponseResult.HttpResult;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ElreRa.Employee.GrpcClient.Filters;

/// <summary>
/// 权限过滤器
/// </summary>
internal class PermissionFilter : IAsyncAuthorizationFilter
{
    /// <summary>
    /// 员工信息服务
    /// </summary>
    private readonly IEmployeeProvider _employeeProvider;

    /// <summary>
    /// 认证服务
    /// </summary>
    private readonly IEmployeeAuthorizationProvider _authorizationProvider;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="employeeProvider"></param>
    /// <param name="authenticationConnectionFactory"></param>
    public PermissionFilter(IEmployeeProvider employeeProvider, IAuthenticationConnectionFactory authenticationConnectionFactory)
    {
        _employeeProvider = employeeProvider;
        // Resolved at construction, so every check made by this filter instance uses the same
        // provider.
        _authorizationProvider = authenticationConnectionFactory.CreateEmployeeAuthorizationProvider();
    }

    public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        //admin 拥有所有权限
        if (_employeeProvider.IsAdmin) return;

        bool validationResult = await ValidationPermissionAsync(context);
        if (!validationResult)
        {
            context.Result = new HttpForbidResult("无权限访问");
        }
    }

    /// <summary>
    /// 验证身份
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    private async Task<bool> ValidationPermissionAsync(AuthorizationFilterContext context)
    {
        var endpoint = context.HttpContext.GetEndpoint();
        // With no matched endpoint the request counts as unauthorized and is forbidden, unless the
        // employee is an admin.
        if (endpoint == null) return false;

        var allowAnonymous = endpoint.Metadata.GetMetadata<IAllowAnonymous>();
        if (allowAnonymous != null) return true;

        var ignorePermission = endpoint.Metadata.GetMetadata<IgnorePermissionAttribute>();
        if (ignorePermission != null) return true;

        string controller = context.ActionDescriptor.RouteValues["controller"];
        string action = context.ActionDescriptor.RouteValues["action"];
        // For example, controller Orders and action List give the path "Orders/List", which is the
        // key the provider checks.
        string path = $"{controller}/{action}";

        return await _authorizationProvider.AuthorizationAsync(path);
    }
}
