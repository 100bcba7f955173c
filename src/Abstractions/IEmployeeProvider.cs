using ElreRa.Employee.Abstractions;
using ElreRa.Employee.GrpcClient.Models;

namespace ElreRa.Employee.GrpcClient.Abstractions;

/// <summary>
/// 员工信息提供者
/// </summary>
public interface IEmployeeProvider
{
    /// <summary>
    /// 员工
    /// </summary>
    IEmployeeIdentity Employee { get; }

    /// <summary>
    /// 管理员。如果是管理员，所有权限都可以访问
    /// </summary>
    bool IsAdmin { get; }

    /// <summary>
    /// 根据员工查询员工验证
    /// </summary>
    /// <param name="employeeId"></param>
    /// <returns></returns>
    Task<IEmployeeIdentity?> GetEmployeeIdentityAsync(string employeeId);

    /// <summary>
    /// 根据员工查询员工验证
    /// </summary>
    /// <param name="employeeIds"></param>
    /// <returns></returns>
    Task<IEnumerable<IEmployeeIdentity>> GetEmployeeIdentitiesAsync(IEnumerable<string> employeeIds);

    /// <summary>
    /// 根据员工ID获取员工信息
    /// </summary>
    /// <param name="employeeId"></param>
    /// <returns></returns>
    Task<Models.Employee?> GetEmployeeAsync(string employeeId);

    /// <summary>
    /// 根据员工ID数组获取员工信息
    /// </summary>
    /// <param name="employeeIds"></param>
    /// <returns></returns>
    Task<IEnumerable<Models.Employee>> GetEmployeesAsync(IEnumerable<string> employeeIds);
}
