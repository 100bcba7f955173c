/*
 * The smallest employee shape, with only an id and a name; EmployeeDepartment builds on it.
 */
using ElreRa.Employee.Abstractions;

namespace ElreRa.Employee.GrpcClient.Models
{
    internal class EmployeeBase : IEmployee
    {
        public string EmployeeId { get; set; }
        public string EmployeeName { get; set; }

        public EmployeeBase()
        {
        }
    }
}
