/*
 * Authenticates a token through the employee authentication gRPC service and turns a successful
 * reply into an EmployeeIdentity. The connection-type property marks it as the gRPC variant of
 * IEmployeeAuthenticationProvider.
 */
using System.Threading.Tasks;
using ElreRa.Employee.Grpc.Providers;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Authentication;
using ElreRa.Employee.GrpcClient.Models;

namespace ElreRa.Employee.GrpcClient.Providers
{
    internal class GrpcEmployeeAuthenticationProvider : IEmployeeAuthenticationProvider
    {
        private readonly ElreRaEmployeeAuthenticationGrpcProvider.ElreRaEmployeeAuthenticationGrpcProviderClient _authenticationGrpcProvider;

        public GrpcEmployeeAuthenticationProvider(ElreRaEmployeeAuthenticationGrpcProvider.ElreRaEmployeeAuthenticationGrpcProviderClient authenticationGrpcProvider)
        {
            _authenticationGrpcProvider = authenticationGrpcProvider;
        }

        public EmployeeAuthenticationConnectionType EmployeeGrpcClientConnectionType => EmployeeAuthenticationConnectionType.Grpc;

        public async Task<EmployeeIdentity> AuthenticationAsync(string token)
        {
            var request = new TokenRequest { Token = token };
            var authenticationResponse = await _authenticationGrpcProvider.AuthenticationAsync(request);
            if (authenticationResponse.Result == null) return null;
            // Result is a oneof member, so it reads as null when another case is set. Requiring
            // the Result case as well makes that choice explicit before the model is copied.
            if (authenticationResponse.ResultCase != AuthenticationResponse.ResultOneofCase.Result) return null;
            return new EmployeeIdentity(authenticationResponse.Result);
        }
    }
}
