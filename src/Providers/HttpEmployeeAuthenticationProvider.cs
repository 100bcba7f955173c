/*
 * Authenticates a token over HTTP. It calls the configured endpoint's authentication path with the
 * token in a header and deserializes the JSON body into an EmployeeIdentity. Every failure ends in
 * null: an empty token, a non-success status, an empty body or any thrown exception.
 */
using System.Threading.Tasks;
using System;
using System.Net.Http;
using Microsoft.Extensions.Options;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.GrpcClient.Authentication;
using ElreRa.Employee.GrpcClient.Models;
using Yangtao.Hosting.Extensions;
using System.IO;
using Newtonsoft.Json;

namespace ElreRa.Employee.GrpcClient.Providers
{
    internal class HttpEmployeeAuthenticationProvider : IEmployeeAuthenticationProvider
    {
        private const string ApiPath = "api/v1/Authentication";
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly EmployeeGrpcClientOptions _options;

        public HttpEmployeeAuthenticationProvider(IHttpClientFactory httpClientFactory, IOptions<EmployeeGrpcClientOptions> options)
        {
            _options = options.Value;
            _httpClientFactory = httpClientFactory;
        }

        public EmployeeAuthenticationConnectionType EmployeeGrpcClientConnectionType => EmployeeAuthenticationConnectionType.Http;

        public async Task<EmployeeIdentity> AuthenticationAsync(string token)
        {
            if (token.IsNullOrEmpty()) return null;
            try
            {
                var httpClient = _httpClientFactory.CreateClient();
                // The token is sent as given, with no scheme prefix added, under the header name
                // held in AuthenticationDefaultKeys.Authorization.
                httpClient.DefaultRequestHeaders.Add(AuthenticationDefaultKeys.Authorization, token);
                var url = Path.Combine(_options.Endpoint, ApiPath);
                var response = await httpClient.GetAsync(url);
                if (!response.IsSuccessStatusCode) return null;
                var content = await response.Content.ReadAsStringAsync();
                if (content.IsNullOrEmpty()) return null;
                return JsonConvert.DeserializeObject<EmployeeIdentity>(content);
            }
            catch (Exception)
            {
                // Network, timeout and JSON errors all end here, so callers cannot tell them apart
                // from a rejected token.
                return null;
            }
        }
    }
}
