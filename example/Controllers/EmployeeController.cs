using ElreRa.Employee.Abstractions;
using ElreRa.Employee.Abstractions.Attributes;
using ElreRa.Employee.GrpcClient.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ElreRa.Employee.GrpcClient.Example.Controllers;

/// <summary>
/// Employees
/// </summary>
[ApiController]
[Authorize]
[Route("api/[controller]")]
public class EmployeeController : ControllerBase
{
    private readonly IEmployeeProvider _employeeProvider;

    public EmployeeController(IEmployeeProvider employeeProvider)
    {
        _employeeProvider = employeeProvider;
    }

    /// <summary>
    /// Who is signed in
    /// </summary>
    [HttpGet("Me")]
    [IgnorePermission]
    public object Me() => new { _employeeProvider.Employee, _employeeProvider.IsAdmin };

    /// <summary>
    /// One employee with departments
    /// </summary>
    [HttpGet("{id}")]
    public async Task<IActionResult> GetEmployee(string id) =>
        await _employeeProvider.GetEmployeeAsync(id) is { } employee ? Ok(employee) : NotFound();

    /// <summary>
    /// Employees by ids
    /// </summary>
    [HttpGet]
    public Task<IEnumerable<Models.Employee>> GetEmployees([FromQuery] string[] ids) => _employeeProvider.GetEmployeesAsync(ids);

    /// <summary>
    /// One employee identity
    /// </summary>
    [HttpGet("{id}/Identity")]
    public async Task<IActionResult> GetIdentity(string id) =>
        await _employeeProvider.GetEmployeeIdentityAsync(id) is { } identity ? Ok(identity) : NotFound();

    /// <summary>
    /// Employee identities by ids
    /// </summary>
    [HttpGet("Identities")]
    [IgnoreActionLog]
    public Task<IEnumerable<IEmployeeIdentity>> GetIdentities([FromQuery] string[] ids) => _employeeProvider.GetEmployeeIdentitiesAsync(ids);

    /// <summary>
    /// Answers without a token
    /// </summary>
    [HttpGet("Ping")]
    [AllowAnonymous]
    public string Ping() => "pong";
}
