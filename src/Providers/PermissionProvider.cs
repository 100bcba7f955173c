/*
 * Registers a service's endpoint permissions with the employee permission gRPC service. It checks
 * the input first, then maps each endpoint and its permissions onto gRPC messages, turning the
 * permission type enum into an int. Everything goes to the service in one request.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElreRa.Employee.Abstractions;
using ElreRa.Employee.Grpc.Providers;
using ElreRa.Employee.GrpcClient.Abstractions;
using Yangtao.Hosting.Extensions;

namespace ElreRa.Employee.GrpcClient.Providers
{
    internal class PermissionProvider : IPermissionProvider
    {
        private readonly ElreRaEmployeePermissionGrpcProvider.ElreRaEmployeePermissionGrpcProviderClient _permissionGrpcProvider;
        public PermissionProvider(ElreRaEmployeePermissionGrpcProvider.ElreRaEmployeePermissionGrpcProviderClient permissionGrpcProvider)
        {
            _permissionGrpcProvider = permissionGrpcProvider;
        }

        public async Task PutServiceEndpointPermissionAsync(IServiceEndpointPermission serviceEndpointPermission)
        {
            // Both checks throw before any request is built, so invalid input sends nothing.
            if (serviceEndpointPermission.Service.IsNullOrEmpty()) throw new System.ArgumentException("The Service can not be null or empty.");
            if (serviceEndpointPermission.EndpointPermissions.IsNullOrEmpty()) throw new System.ArgumentException("The EndpointPermissions can not be empty.");

            var request = new ServiceEndpointPermissionRequest { ServiceName = serviceEndpointPermission.Service };
            foreach (var item in serviceEndpointPermission.EndpointPermissions)
            {
                var endpointPermission = new EndpointPermissionsModel { Endpoint = item.Endpoint };
                // The cast carries the enum member's numeric value. For example, a member with the
                // value 2 goes over the wire as 2.
                var permissions = item.Permissions.Select(a => new PermissionModel { PermissionKey = a.PermissionKey, PermissionType = (int)a.PermissionType });
                endpointPermission.Permissions.AddRange(permissions);
                request.EndpointPermissions.Add(endpointPermission);
            }
            // The reply is awaited but not inspected.
            await _permissionGrpcProvider.PutServiceEndpointPermissionAsync(request);
        }
    }
}
