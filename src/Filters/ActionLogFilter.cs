/*
 * Writes one action-log entry per controller action through the system-log provider selected by
 * the connection factory. OnActionExecutionAsync stamps the start time, in milliseconds, into a
 * request header. OnResultExecutionAsync, after the result has run, reads that stamp back to
 * compute the elapsed time, builds the entry from the controller and action descriptions and the
 * response status, and then removes the header. Both steps skip endpoints marked IgnoreActionLog
 * and requests whose current employee has no id.
 */
using ElreRa.Employee.Abstractions;
using ElreRa.Employee.Abstractions.Attributes;
using ElreRa.Employee.GrpcClient.Abstractions;
using Yangtao.Hosting.Extensions;
using Yangtao.Hosting.Mvc.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ElreRa.Employee.GrpcClient.Filters;

/// <summary>
/// 操作记录过滤器
/// </summary>
/// 额外记录执行时间
/// 自带记录状态码
/// 自带记录描述信息
internal class ActionLogFilter : IAsyncActionFilter, IAsyncAlwaysRunResultFilter
{
    /// <summary>
    /// 记录执行时间Key
    /// </summary>
    private const string ExecuteTimeKey = "ActionLog-ExecuteTime";

    private readonly ISystemLogProvider _systemLogProvider;

    private readonly IEmployeeProvider _employeeProvider;

    private readonly IApplicationDocumentProvider _applicationDocumentProvider;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="authenticationConnectionFactory"></param>
    /// <param name="employeeProvider"></param>
    /// <param name="applicationDocumentProvider"></param>
    public ActionLogFilter(IAuthenticationConnectionFactory authenticationConnectionFactory, IEmployeeProvider employeeProvider,
        IApplicationDocumentProvider applicationDocumentProvider)
    {
        // Resolved once at construction, so a missing implementation for the configured type
        // throws when the filter is created rather than when logging.
        _systemLogProvider = authenticationConnectionFactory.CreateSystemLogProvider();
        _employeeProvider = employeeProvider;
        _applicationDocumentProvider = applicationDocumentProvider;
    }

    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        SetActionLogExecuteTime(context);
        await next.Invoke();
    }

    /// <summary>
    /// Always runs, even when an earlier filter has set the result, so a log entry is written for
    /// short-circuited requests as well. The log is written after the result has run, when the
    /// status code is final.
    /// </summary>
    public async Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
    {
        await next.Invoke();
        await ActionLogAsync(context);

        // The stamp is removed only after ActionLogAsync has run, because GetElapsedTime reads it
        // from the same headers.
        bool existExecuteTimeKey = context.HttpContext.Request.Headers.ContainsKey(ExecuteTimeKey);
        if (existExecuteTimeKey) context.HttpContext.Request.Headers.Remove(ExecuteTimeKey);
    }

    /// <summary>
    /// 设置执行时间
    /// </summary>
    /// <param name="context"></param>
    private void SetActionLogExecuteTime(ActionExecutingContext context)
    {
        var endpoint = context.HttpContext.GetEndpoint();
        if (endpoint == null) return;

        var ignoreActionLog = endpoint.Metadata.GetMetadata<IgnoreActionLogAttribute>();
        if (ignoreActionLog != null) return;

        // Requests without an employee id get no stamp; ActionLogAsync applies the same checks, so
        // timing and logging are skipped together.
        if (_employeeProvider.Employee.EmployeeId.IsNullOrEmpty()) return;

        long now = DateTime.Now.ToUnixTimeMilliseconds();
        // The request header collection serves as per-request storage shared with
        // OnResultExecutionAsync.
        context.HttpContext.Request.Headers[ExecuteTimeKey] = now.ToString();
    }

    /// <summary>
    /// 日志记录
    /// </summary>
    /// <param name="context"></param>
    private async Task ActionLogAsync(ResultExecutingContext context)
    {
        var endpoint = context.HttpContext.GetEndpoint();
        if (endpoint == null) return;

        var ignoreActionLog = endpoint.Metadata.GetMetadata<IgnoreActionLogAttribute>();
        if (ignoreActionLog != null) return;

        if (_employeeProvider.Employee.EmployeeId.IsNullOrEmpty()) return;

        //过滤描述
        ActionDescriptor actionDescriptor = context.ActionDescriptor;
        // Only controller actions are logged, since the module and action names come from the
        // controller descriptor.
        if (actionDescriptor is not ControllerActionDescriptor controllerActionDescriptor) return;

        string controllerDescription =
            _applicationDocumentProvider.GetControllerDescription(controllerActionDescriptor.ControllerTypeInfo);
        string actionDescription = _applicationDocumentProvider.GetActionDescription(controllerActionDescriptor.MethodInfo);

        string statusCode = context.HttpContext.Response.StatusCode.ToString();
        // Any 2xx counts as success; redirects and all error codes count as failure. The result has
        // run, so this is the code sent.
        bool isSuccessful = context.HttpContext.Response.StatusCode is >= 200 and <= 299;

        // Null when the action filter never ran, for example when an earlier filter set the
        // result, so such entries have no elapsed time.
        int? elapsedTime = GetElapsedTime(context.HttpContext.Request.Headers);

        var log = new ActionLogger
        {
            Module = controllerActionDescriptor.ControllerName,
            ModuleName = controllerDescription,
            Action = controllerActionDescriptor.ActionName,
            ActionName = actionDescription,
            ActionTime = DateTime.Now,
            EmployeeId = _employeeProvider.Employee.EmployeeId,
            ElapsedTime = elapsedTime,
            ResponseStatusCode = statusCode,
            IsSuccessful = isSuccessful
        };
        // Awaited inline, so the response waits on the log provider, and an exception from it
        // propagates out of the result filter.
        await _systemLogProvider.ActionLogAsync(log);
    }

    /// <summary>
    /// 获取耗时
    /// </summary>
    /// <param name="headers"></param>
    /// <returns></returns>
    private static int? GetElapsedTime(IHeaderDictionary headers)
    {
        bool existExecuteTime = headers.TryGetValue(ExecuteTimeKey, out var executeTimeString);
        if (!existExecuteTime) return null;

        var executeTimeValue = executeTimeString.ToString();
        if (executeTimeValue.IsNullOrEmpty()) return null;

        bool convertResult = long.TryParse(executeTimeValue, out long executeTimeLong);
        if (!convertResult) return null;

        // Zero and negative stamps are treated as not set.
        if (executeTimeLong <= 0) return null;

        long now = DateTime.Now.ToUnixTimeMilliseconds();
        // Example: a stamp of 1000 and a current value of 1250 give an elapsed time of 250 ms.
        return (int)(now - executeTimeLong);
    }
}
