/*
 * Asks the employee authorization gRPC service whether an endpoint is permitted and passes its
 * boolean answer back. The connection-type property marks it as the gRPC variant, paired with
 * HttpEmployeeAuthorizationProvider.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using ElreRa.Employee.Grpc.Providers;
using ElreRa.Employee.GrpcClient;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Authentication;
using Yangtao.Hosting.Extensions;

namespace ElreRa.Employee.GrpcClient.Providers
{
    internal class GrpcEmployeeAuthorizationProvider : IEmployeeAuthorizationProvider
    {
        private readonly ElreRaEmployeeAuthorizationGrpcProvider.ElreRaEmployeeAuthorizationGrpcProviderClient _authorizationGrpcProvider;

        public GrpcEmployeeAuthorizationProvider(ElreRaEmployeeAuthorizationGrpcProvider.ElreRaEmployeeAuthorizationGrpcProviderClient authorizationGrpcProvider)
        {
            _authorizationGrpcProvider = authorizationGrpcProvider;
        }

        public EmployeeAuthenticationConnectionType EmployeeGrpcClientConnectionType => EmployeeAuthenticationConnectionType.Grpc;

        public async Task<bool> AuthorizationAsync(string endpoint)
        {
            // An empty endpoint is denied here, with no call to the service.
            if (endpoint.IsNullOrEmpty()) return false;
            var request = new AuthorizationRequest { Endpoint = endpoint };
            var authorizationResponse = await _authorizationGrpcProvider.AuthorizationAsync(request);
            // The HTTP variant goes by the status code alone, but this one returns the boolean
            // field from the reply.
            return authorizationResponse.AuthorizationResult;
        }
    }
}
