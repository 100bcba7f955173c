/*
 * Holds a department's id and name on the client side. The parameterless constructor serves
 * setters, and the other constructor copies both fields from a gRPC DepartmentModel.
 */
using ElreRa.Department.GrpcModels;
using ElreRa.Employee.Abstractions;

namespace ElreRa.Employee.GrpcClient.Models
{
    internal class Department : IDepartment
    {
        public Department()
        {
        }

        public Department(DepartmentModel department)
        {
            DepartmentId = department.DepartmentId;
            DepartmentName = department.DepartmentName;
        }

        public string DepartmentId { get; set; }
        public string DepartmentName { get; set; }
    }
}
