// Stand-in for the outside Yangtao.Hosting packages (not served): gRPC client registration with
// token forwarding and AES signing, and the signature check the service side uses.
using System.Security.Cryptography;
using System.Text;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Yangtao.Hosting.Extensions;
using Yangtao.Hosting.GrpcClient.Options;
using Yangtao.Hosting.GrpcCore;
using Yangtao.Hosting.GrpcCore.Options;

namespace Yangtao.Hosting.GrpcCore.Options
{
    /// <summary>
    /// How a client signs its calls.
    /// </summary>
    public enum SignAuthenticationType
    {
        None,
        Aes
    }

    /// <summary>
    /// AES IV and key as text; their UTF-8 bytes are used (IV 16 bytes, key 16, 24 or 32).
    /// </summary>
    public class AesSignOptions
    {
        public string? Iv { get; set; }
        public string? SecurityKey { get; set; }
    }
}

namespace Yangtao.Hosting.GrpcCore
{
    /// <summary>
    /// An AES signature: the current Unix time in seconds, encrypted and base64-encoded. It is
    /// valid when it decrypts with the same IV and key to a time within MaxAge of now.
    /// </summary>
    public static class AesSign
    {
        public const string HeaderName = "x-aes-sign";

        public static readonly TimeSpan MaxAge = TimeSpan.FromMinutes(5);

        public static string CreateSign(AesSignOptions options)
        {
            using var aes = CreateAes(options);
            byte[] plain = Encoding.UTF8.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            return Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV));
        }

        public static bool VerifySign(string? sign, AesSignOptions options)
        {
            if (sign.IsNullOrEmpty()) return false;
            try
            {
                using var aes = CreateAes(options);
                string plain = Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(sign), aes.IV));
                if (!long.TryParse(plain, out long seconds)) return false;
                return Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - seconds) <= MaxAge.TotalSeconds;
            }
            catch (Exception e) when (e is CryptographicException or FormatException)
            {
                return false;
            }
        }

        private static Aes CreateAes(AesSignOptions options)
        {
            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(options.SecurityKey ?? string.Empty);
            aes.IV = Encoding.UTF8.GetBytes(options.Iv ?? string.Empty);
            return aes;
        }
    }
}

namespace Yangtao.Hosting.GrpcClient.Options
{
    /// <summary>
    /// Options of one gRPC client registration.
    /// </summary>
    public class GrpcClientOptions
    {
        public string? Endpoint { get; set; }

        /// <summary>
        /// Copies the current HTTP request's Authorization header into each call.
        /// </summary>
        public bool UseAuthenticationGrpcClientInterceptor { get; set; } = true;

        public SignAuthenticationType SignAuthenticationType { get; set; }

        public AesSignOptions? AesSignOptions { get; set; }
    }
}

namespace Yangtao.Hosting.GrpcClient
{
    /// <summary>
    /// Registers typed gRPC clients through Grpc.Net.ClientFactory.
    /// </summary>
    public static class GrpcClientServiceCollectionExtensions
    {
        public static IServiceCollection AddGrpcClientService<TClient>(this IServiceCollection services, Action<GrpcClientOptions> action)
            where TClient : class
        {
            var options = new GrpcClientOptions();
            action.Invoke(options);
            services.AddHttpContextAccessor();

            var builder = services.AddGrpcClient<TClient>(o => o.Address = new Uri(options.Endpoint!));
            if (options.UseAuthenticationGrpcClientInterceptor)
            {
                builder.AddInterceptor(sp =>
                {
                    var httpContextAccessor = sp.GetRequiredService<IHttpContextAccessor>();
                    return new HeaderGrpcClientInterceptor("authorization",
                        () => httpContextAccessor.HttpContext?.Request.Headers.Authorization.ToString());
                });
            }
            if (options.SignAuthenticationType == SignAuthenticationType.Aes)
            {
                var aesSignOptions = options.AesSignOptions ?? new AesSignOptions();
                builder.AddInterceptor(() => new HeaderGrpcClientInterceptor(AesSign.HeaderName, () => AesSign.CreateSign(aesSignOptions)));
            }
            return services;
        }
    }

    /// <summary>
    /// Adds one header to every unary call, when its value is not empty.
    /// </summary>
    internal class HeaderGrpcClientInterceptor : Interceptor
    {
        private readonly string _key;
        private readonly Func<string?> _value;

        public HeaderGrpcClientInterceptor(string key, Func<string?> value)
        {
            _key = key;
            _value = value;
        }

        public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(TRequest request,
            ClientInterceptorContext<TRequest, TResponse> context, AsyncUnaryCallContinuation<TRequest, TResponse> continuation)
        {
            string? value = _value.Invoke();
            if (value.IsNullOrEmpty()) return continuation(request, context);

            var headers = context.Options.Headers ?? new Metadata();
            headers.Add(_key, value);
            var newContext = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, context.Options.WithHeaders(headers));
            return continuation(request, newContext);
        }
    }
}
