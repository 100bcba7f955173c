/*
 * Pairs a department with one employee's place in it by adding the employee id and the position's
 * id and name to Department.
 */
using ElreRa.Department.GrpcModels;
using ElreRa.Employee.Abstractions;

namespace ElreRa.Employee.GrpcClient.Models
{
    internal class DepartmentEmployee : Department, IDepartmentEmployee
    {
        public DepartmentEmployee()
        {
        }

        /// <summary>
        /// Copies all five fields, including the inherited department id and name, straight from
        /// the gRPC model, because the implicit base call runs the empty Department constructor.
        /// </summary>
        public DepartmentEmployee(DepartmentEmployeeModel departmentEmployee)
        {
            DepartmentId = departmentEmployee.DepartmentId;
            DepartmentName = departmentEmployee.DepartmentName;
            EmployeeId = departmentEmployee.EmployeeId;
            DepartmentPositionId = departmentEmployee.DepartmentPositionId;
            DepartmentPosition = departmentEmployee.DepartmentPosition;
        }

        public string EmployeeId { get; set; }
        public string DepartmentPositionId { get; set; }
        public string DepartmentPosition { get; set; }
    }
}
