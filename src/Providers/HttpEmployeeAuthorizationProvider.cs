/*
 * Decides whether an endpoint is permitted by sending a GET to the configured authorization path,
 * forwarding the current request's Authorization header when there is one. The status code alone
 * is the answer: any success status means allowed, anything else means denied, and the body is
 * never read. An empty endpoint is denied without a call.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using ElreRa.Employee.Grpc.Providers;
using ElreRa.Employee.GrpcClient;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Authentication;
using Yangtao.Hosting.Extensions;
using System.IO;

namespace ElreRa.Employee.GrpcClient.Providers
{
    internal class HttpEmployeeAuthorizationProvider : IEmployeeAuthorizationProvider
    {
        private const string ApiPath = "api/v1/Authorization";
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly EmployeeGrpcClientOptions _options;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public HttpEmployeeAuthorizationProvider(IHttpClientFactory httpClientFactory, IOptions<EmployeeGrpcClientOptions> options,
            IHttpContextAccessor httpContextAccessor)
        {
            _options = options.Value;
            _httpClientFactory = httpClientFactory;
            _httpContextAccessor = httpContextAccessor;
        }

        public EmployeeAuthenticationConnectionType EmployeeGrpcClientConnectionType => EmployeeAuthenticationConnectionType.Http;

        public async Task<bool> AuthorizationAsync(string endpoint)
        {
            if (endpoint.IsNullOrEmpty()) return false;
            // A new client comes from the factory on each call, so the header added below applies
            // only to this request.
            var httpClient = _httpClientFactory.CreateClient();
            // The current request's token tells the service whom to answer for.
            string? authorization = _httpContextAccessor.HttpContext?.Request.Headers.Authorization.ToString();
            if (authorization.NotNullAndEmpty()) httpClient.DefaultRequestHeaders.Add(AuthenticationDefaultKeys.Authorization, authorization);
            // The endpoint is escaped, so characters such as "&" or "#" stay part of its value.
            var url = Path.Combine(_options.Endpoint, ApiPath, "?endpoint=" + Uri.EscapeDataString(endpoint));
            var response = await httpClient.GetAsync(url);
            // The authentication variant catches exceptions, but this one lets exceptions from the
            // call reach the caller.
            return response.IsSuccessStatusCode;
        }
    }
}
