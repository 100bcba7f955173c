/*
 * Holds a full employee record: the identity fields inherited from EmployeeIdentity plus the
 * departments the employee belongs to, built from a gRPC EmployeeResponse.
 */
using System.Collections.Generic;
using System.Linq;
using ElreRa.Employee.Abstractions;
using ElreRa.Employee.Grpc.Providers;
using Yangtao.Hosting.Extensions;

namespace ElreRa.Employee.GrpcClient.Models
{
    public class Employee : EmployeeIdentity, IEmployee, IEmployeeDepartments
    {
        /// <summary>
        /// Starts as an empty array, so callers get an empty sequence rather than null when the
        /// response lists no departments.
        /// </summary>
        public IEnumerable<IDepartmentEmployee> Departments { get; private set; } = new IDepartmentEmployee[0];

        public Employee()
        {
        }

        internal Employee(EmployeeResponse employee)
        {
            EmployeeId = employee.Employee.EmployeeId;
            JobPosition = employee.Employee.JobPosition;
            EmployeeName = employee.Employee.EmployeeName;
            Mobile = employee.Employee.Mobile;
            Email = employee.Employee.Email;
            IsAdmin = employee.Employee.IsAdmin;
            // Select is deferred, so each enumeration of Departments builds new DepartmentEmployee
            // objects from the response's list.
            if (employee.Departments.NotNullAndEmpty()) Departments = employee.Departments.Select(a => new DepartmentEmployee(a));
        }
    }
}
