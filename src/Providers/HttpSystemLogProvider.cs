/*
 * Posts an action log entry to the configured endpoint's system-log path, as the HTTP counterpart
 * of GrpcSystemLogProvider.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Authentication;
using System.IO;
using Yangtao.Hosting.Common;
using ElreRa.Employee.GrpcClient;

namespace ElreRa.Employee.GrpcClient.Providers
{
    internal class HttpSystemLogProvider : ISystemLogProvider
    {
        private const string ApiPath = "api/v1/SystemLog/ActionLog";
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly EmployeeGrpcClientOptions _options;

        public HttpSystemLogProvider(IHttpClientFactory httpClientFactory, IOptions<EmployeeGrpcClientOptions> options)
        {
            _options = options.Value;
            _httpClientFactory = httpClientFactory;
        }

        public EmployeeAuthenticationConnectionType EmployeeGrpcClientConnectionType => EmployeeAuthenticationConnectionType.Http;

        public async Task ActionLogAsync(ActionLogger actionLogger)
        {
            var httpClient = _httpClientFactory.CreateClient();
            var url = Path.Combine(_options.Endpoint, ApiPath);
            // The whole ActionLogger is wrapped in JsonContent as the body, whereas the gRPC
            // variant sends the request the logger builds. The response is not checked, so a
            // rejected log goes unnoticed.
            await httpClient.PostAsync(url, new JsonContent(actionLogger));
        }
    }
}
