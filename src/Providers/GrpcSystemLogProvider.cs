/*
 * Sends an action log entry to the employee system-log gRPC service, as the gRPC variant of
 * ISystemLogProvider.
 */
using System.Threading.Tasks;
using ElreRa.Employee.Grpc.Providers;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Authentication;

namespace ElreRa.Employee.GrpcClient.Providers
{
    internal class GrpcSystemLogProvider : ISystemLogProvider
    {
        private readonly ElreRaEmployeeSystemLogGrpcProvider.ElreRaEmployeeSystemLogGrpcProviderClient _systemLogGrpcProvider;

        public GrpcSystemLogProvider(ElreRaEmployeeSystemLogGrpcProvider.ElreRaEmployeeSystemLogGrpcProviderClient systemLogGrpcProvider)
        {
            _systemLogGrpcProvider = systemLogGrpcProvider;
        }

        public EmployeeAuthenticationConnectionType EmployeeGrpcClientConnectionType => EmployeeAuthenticationConnectionType.Grpc;

        public async Task ActionLogAsync(ActionLogger actionLogger)
        {
            // ActionLogger builds its own gRPC request, so this class only forwards it. The reply
            // is awaited but not read, so completion means only that the call returned.
            var request = actionLogger.GetActionLogRequest();
            await _systemLogGrpcProvider.ActionLogAsync(request);
        }
    }
}
