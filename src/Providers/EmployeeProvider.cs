/*
 * Answers employee questions in two ways. The current caller's identity is read from claims on the
 * HTTP context, and lookups by id go to the employee gRPC service. A single lookup returns null
 * for an empty id or when the reply has an empty employee id. A batch lookup returns an empty
 * sequence for empty input or an empty reply and drops entries that have no id. All claim reads go
 * through GetUserClaim, which turns a missing context, user, claim set or claim into an empty
 * string.
 */
using System.Linq;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElreRa.Employee.Abstractions;
using ElreRa.Employee.Grpc.Providers;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Models;
using Yangtao.Hosting.Extensions;

namespace ElreRa.Employee.GrpcClient.Providers
{
    internal class EmployeeProvider : IEmployeeProvider
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ElreRaEmployeeGrpcProvider.ElreRaEmployeeGrpcProviderClient _employeeGrpcProvider;

        public EmployeeProvider(IHttpContextAccessor httpContextAccessor,
            ElreRaEmployeeGrpcProvider.ElreRaEmployeeGrpcProviderClient employeeGrpcProvider)
        {
            _httpContextAccessor = httpContextAccessor;
            _employeeGrpcProvider = employeeGrpcProvider;
        }

        /// <summary>
        /// Builds a new identity on every read from five claims plus IsAdmin, so any absent claim
        /// leaves its field an empty string, not null.
        /// </summary>
        public IEmployeeIdentity Employee
        {
            get
            {
                string userId = GetUserClaim("UserId");
                string jobPosition = GetUserClaim("JobPosition");
                string employeeName = GetUserClaim("EmployeeName");
                string employeeMobile = GetUserClaim("EmployeeMobile");
                string employeeEmail = GetUserClaim("EmployeeEmail");
                return new EmployeeIdentity
                {
                    EmployeeId = userId,
                    JobPosition = jobPosition,
                    EmployeeName = employeeName,
                    Email = employeeEmail,
                    Mobile = employeeMobile,
                    IsAdmin = IsAdmin
                };
            }
        }

        public bool IsAdmin
        {
            get
            {
                var adminValue = GetUserClaim("IsAdmin");
                // Only a value that bool.TryParse accepts counts. A missing claim (an empty
                // string) or a value such as "yes" gives false, and "True" or "true" gives true.
                var isParse = bool.TryParse(adminValue, out var isAdmin);
                return !isParse ? false : isAdmin;
            }
        }

        public async Task<IEmployeeIdentity> GetEmployeeIdentityAsync(string employeeId)
        {
            if (employeeId.IsNullOrEmpty()) return null;

            var request = new EmployeeIdRequest { EmployeeId = employeeId };
            var employee = await _employeeGrpcProvider.GetEmployeeIdentityAsync(request);
            // An empty EmployeeId in the reply is taken as not found and returned as null.
            if (employee.EmployeeId.IsNullOrEmpty()) return null;

            return new EmployeeIdentity(employee);
        }

        public async Task<IEnumerable<IEmployeeIdentity>> GetEmployeeIdentitiesAsync(IEnumerable<string> employeeIds)
        {
            if (employeeIds.IsNullOrEmpty()) return new IEmployeeIdentity[0];

            var request = new EmployeeIdsRequest();
            // EmployeeIds is a repeated gRPC field, so the ids are appended to its list rather
            // than assigned.
            request.EmployeeIds.AddRange(employeeIds);
            var employeesResponse = await _employeeGrpcProvider.GetEmployeeIdentitiesAsync(request);
            if (employeesResponse.Employees.IsNullOrEmpty()) return new IEmployeeIdentity[0];

            // The filter and projection are deferred and run when the caller enumerates the
            // result.
            return employeesResponse.Employees
            .Where(a => a.EmployeeId.NotNullAndEmpty()).Select(a => new EmployeeIdentity(a));
        }

        public async Task<Models.Employee> GetEmployeeAsync(string employeeId)
        {
            if (employeeId.IsNullOrEmpty()) return null;

            var request = new EmployeeIdRequest { EmployeeId = employeeId };
            var response = await _employeeGrpcProvider.GetEmployeeAsync(request);
            if (response.Employee.EmployeeId.IsNullOrEmpty()) return null;

            return new Models.Employee(response);
        }

        public async Task<IEnumerable<Models.Employee>> GetEmployeesAsync(IEnumerable<string> employeeIds)
        {
            if (employeeIds.IsNullOrEmpty()) return new Models.Employee[0];

            var request = new EmployeeIdsRequest();
            request.EmployeeIds.AddRange(employeeIds);
            var employeesResponse = await _employeeGrpcProvider.GetEmployeesAsync(request);
            if (employeesResponse.Employees.IsNullOrEmpty()) return new Models.Employee[0];

            // Each entry needs a nested employee with a non-empty id. For example, from three
            // entries where one lacks the employee message and one has an empty id, a single
            // Employee is returned.
            return employeesResponse.Employees.Where(a => a.Employee != null && a.Employee.EmployeeId.NotNullAndEmpty()).Select(a => new Models.Employee(a));
        }

        private string GetUserClaim(string key)
        {
            if (_httpContextAccessor == null) return string.Empty;
            if (_httpContextAccessor.HttpContext == null) return string.Empty;
            if (_httpContextAccessor.HttpContext.User == null) return string.Empty;

            var userClaimCollection = _httpContextAccessor.HttpContext.User.Claims;
            if (userClaimCollection.IsNullOrEmpty()) return string.Empty;

            // When several claims share the type, the first one is used.
            var userClaim = userClaimCollection.FirstOrDefault(a => a.Type == key);
            if (userClaim == null) return string.Empty;

            return userClaim.Value;
        }
    }
}
