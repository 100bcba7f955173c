/*
 * Holds an employee's identity fields: id, job position, name, mobile, email and the admin flag.
 * The internal constructor copies them one for one from a gRPC EmployeeModel, and the public one
 * leaves them to setters or JSON deserialization.
 */
using ElreRa.Employee.Abstractions;
using ElreRa.Employee.GrpcModels;

namespace ElreRa.Employee.GrpcClient.Models
{
    public class EmployeeIdentity : IEmployeeIdentity
    {
        public EmployeeIdentity()
        {
        }

        internal EmployeeIdentity(EmployeeModel employee)
        {
            EmployeeId = employee.EmployeeId;
            JobPosition = employee.JobPosition;
            EmployeeName = employee.EmployeeName;
            Mobile = employee.Mobile;
            Email = employee.Email;
            IsAdmin = employee.IsAdmin;
        }

        public string EmployeeId { get; set; }
        public string JobPosition { get; set; }
        public string EmployeeName { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public bool IsAdmin { get; set; }
    }
}
