/*
 * Holds one action's log fields as mutable properties and turns them into an ActionLogRequest,
 * replacing each null string with an empty string and a null elapsed time with 0.
 */
using ElreRa.Employee.Abstractions;
using ElreRa.Employee.Grpc.Providers;
using Yangtao.Hosting.Extensions;

namespace ElreRa.Employee.GrpcClient;

class ActionLogger : IActionLogger
{
    public string? Module { get; set; }
    public string? ModuleName { get; set; }
    public string? Action { get; set; }
    public string? ActionName { get; set; }
    public DateTime ActionTime { get; set; }
    public int? ElapsedTime { get; set; }
    public string? EmployeeId { get; set; }
    public string? ResponseStatusCode { get; set; }
    public bool IsSuccessful { get; set; }

    /// <summary>
    /// ActionTime goes through ToUnixTimeSeconds into a number, while ResponseStatusCode is passed
    /// on as it stands, even when null.
    /// </summary>
    public ActionLogRequest GetActionLogRequest() => new()
    {
        Action = Action ?? string.Empty,ActionName = ActionName ?? string.Empty,ActionTime = ActionTime.ToUnixTimeSeconds(),
        ElapsedTime = ElapsedTime ?? 0,
        EmployeeId = EmployeeId ?? string.Empty,
        Module = Module ?? string.Empty,ModuleName = ModuleName ?? string.Empty,
        IsSuccessful=IsSuccessful,ResponseStatusCode = ResponseStatusCode
    };
}
