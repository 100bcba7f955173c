/*
 * Adds one department membership to the id and name from EmployeeBase: the department id and the
 * position held there, by id and name.
 */
using ElreRa.Employee.Abstractions;

namespace ElreRa.Employee.GrpcClient.Models
{
    internal class EmployeeDepartment : EmployeeBase, IEmployeeDepartment
    {
        public string DepartmentPositionId { get; set; }
        public string DepartmentId { get; set; }
        public string DepartmentPosition { get; set; }

        public EmployeeDepartment()
        {
        }
    }
}
