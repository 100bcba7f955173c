// Stand-in for the company's employee service (not available here): its data, read from the data
// file, and what it has received, kept in memory.
using System.Collections.Concurrent;
using System.Text.Json;
using ElreRa.Department.GrpcModels;
using ElreRa.Employee.Grpc.Providers;
using ElreRa.Employee.GrpcModels;

namespace ElreRa.Employee.Service;

/// <summary>
/// One employee of the data file, with its token, departments and the endpoints it may use.
/// </summary>
public class EmployeeData
{
    public string Token { get; set; } = string.Empty;
    public string EmployeeId { get; set; } = string.Empty;
    public string EmployeeName { get; set; } = string.Empty;
    public string JobPosition { get; set; } = string.Empty;
    public string Mobile { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public bool IsAdmin { get; set; }
    public List<DepartmentEmployeeModel> Departments { get; set; } = new();
    public List<string> Endpoints { get; set; } = new();

    public EmployeeModel ToModel() => new()
    {
        EmployeeId = EmployeeId, EmployeeName = EmployeeName, JobPosition = JobPosition,
        Mobile = Mobile, Email = Email, IsAdmin = IsAdmin
    };

    public EmployeeResponse ToResponse()
    {
        var response = new EmployeeResponse { Employee = ToModel() };
        response.Departments.AddRange(Departments.Select(a => new DepartmentEmployeeModel(a) { EmployeeId = EmployeeId }));
        return response;
    }
}

/// <summary>
/// One action log, as received over gRPC or HTTP.
/// </summary>
public record ActionLog(string? Module, string? ModuleName, string? Action, string? ActionName, DateTime ActionTime,
    int? ElapsedTime, string? EmployeeId, string? ResponseStatusCode, bool IsSuccessful);

/// <summary>
/// The employees of the data file, and the request paths, action logs and endpoint permissions
/// received.
/// </summary>
public class EmployeeStore
{
    private readonly List<EmployeeData> _employees;

    public EmployeeStore(string dataFile)
    {
        _employees = JsonSerializer.Deserialize<List<EmployeeData>>(File.ReadAllText(dataFile)) ?? new();
    }

    public ConcurrentQueue<string> Requests { get; } = new();

    public ConcurrentQueue<ActionLog> ActionLogs { get; } = new();

    public ConcurrentDictionary<string, ServiceEndpointPermissionRequest> Permissions { get; } = new();

    public EmployeeData? FindById(string? employeeId) => _employees.FirstOrDefault(a => a.EmployeeId == employeeId);

    /// <summary>
    /// The token as the Authorization header carries it, with or without a "Bearer " prefix.
    /// </summary>
    public EmployeeData? FindByToken(string? token)
    {
        if (token != null && token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) token = token[7..];
        return string.IsNullOrEmpty(token) ? null : _employees.FirstOrDefault(a => a.Token == token);
    }

    public bool IsAllowed(string? token, string? endpoint) => FindByToken(token)?.Endpoints.Contains(endpoint ?? string.Empty) == true;

    public void AddActionLog(ActionLog actionLog)
    {
        ActionLogs.Enqueue(actionLog);
        Console.WriteLine($"Action log: {actionLog}");
    }

    public void PutPermission(ServiceEndpointPermissionRequest request)
    {
        Permissions[request.ServiceName] = request;
        Console.WriteLine($"Endpoint permissions: {request}");
    }
}
