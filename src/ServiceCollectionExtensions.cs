/*
 * Registers employee gRPC clients, providers and the employee authentication scheme in the
 * dependency-injection container. Each public method runs the caller's delegate once on a fresh
 * options object and throws on an empty endpoint or URL. It then copies the values into the
 * options system, so providers resolving IOptions see the same settings. SetClientOptions is
 * shared by every gRPC client registration. It always sets the endpoint and, when asked, switches
 * the client to AES sign authentication using the IV and key from that same object.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using ElreRa.Employee.GrpcClient.Providers;
using ElreRa.Employee.GrpcClient.Authentication;
using Yangtao.Hosting.Extensions;
using Yangtao.Hosting.GrpcClient;
using Yangtao.Hosting.GrpcClient.Options;
using Yangtao.Hosting.GrpcCore.Options;
using ElreRa.Employee.GrpcClient.Abstractions;
using ElreRa.Employee.Grpc.Providers;

namespace ElreRa.Employee.GrpcClient;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddEmployeeGrpcClient(this IServiceCollection services, Action<EmployeeGrpcClientOptions> action)
    {
        // The gRPC client lambdas below capture this local object, not the configured options, so
        // the values seen here at registration are the ones they use.
        var clientOptions = new EmployeeGrpcClientOptions();
        action.Invoke(clientOptions);

        // This check is what lets the Endpoint! dereferences below pass a non-null endpoint.
        if (clientOptions.Endpoint.IsNullOrEmpty())
            throw new ArgumentException("Endpoint can not be null or empty.");

        // Copied field by field, so IOptions<EmployeeGrpcClientOptions> consumers get exactly the
        // endpoint and AES values checked above.
        services.Configure<EmployeeGrpcClientOptions>(options =>
        {
            options.Endpoint = clientOptions.Endpoint;
            options.AesIv = clientOptions.AesIv;
            options.AesSecurityKey = clientOptions.AesSecurityKey;
        });

        // The employee and permission clients get AES sign authentication, while the system-log
        // client below receives only the endpoint.
        services.AddGrpcClientService<ElreRaEmployeeGrpcProvider.ElreRaEmployeeGrpcProviderClient>(options => SetClientOptions(options, clientOptions, clientOptions.Endpoint!, true));
        services.AddGrpcClientService<ElreRaEmployeePermissionGrpcProvider.ElreRaEmployeePermissionGrpcProviderClient>(options => SetClientOptions(options, clientOptions, clientOptions.Endpoint!, true));
        services.AddGrpcClientService<ElreRaEmployeeSystemLogGrpcProvider.ElreRaEmployeeSystemLogGrpcProviderClient>(options => SetClientOptions(options, clientOptions, clientOptions.Endpoint!));
        
        services.AddSingleton<IEmployeeProvider, EmployeeProvider>();
        services.AddSingleton<IPermissionProvider, PermissionProvider>();
        // Two implementations share ISystemLogProvider: resolving one instance yields the last
        // registered (GrpcSystemLogProvider), while resolving IEnumerable<ISystemLogProvider>
        // yields both in this order.
        services.AddSingleton<ISystemLogProvider, HttpSystemLogProvider>();
        services.AddSingleton<ISystemLogProvider,GrpcSystemLogProvider>();

        services.AddHttpClient(Options.DefaultName).ConfigurePrimaryHttpMessageHandler(() =>
        {
            var httpClientHandler = new HttpClientHandler();
            httpClientHandler.CheckCertificateRevocationList = false;
            return httpClientHandler;
        });
        
        return services;
    }
    
    /// <summary>
    /// Throws if AuthenticationUrl is empty; its value, with the AES IV and key and the connection
    /// type, is copied into options configuration for the handler and providers.
    /// </summary>
    public static IServiceCollection AddEmployeeAuthentication(this IServiceCollection services, Action<EmployeeAuthenticationOptions> action)
    {
        var authenticationOptions = new EmployeeAuthenticationOptions();
        action.Invoke(authenticationOptions);

        if (authenticationOptions.AuthenticationUrl.IsNullOrEmpty())
            throw new ArgumentException("AuthenticationUrl can not be null or empty.");

        services.Configure<EmployeeAuthenticationOptions>(options =>
        {
            options.AuthenticationUrl = authenticationOptions.AuthenticationUrl;
            options.AesIv = authenticationOptions.AesIv;
            options.AesSecurityKey = authenticationOptions.AesSecurityKey;
            options.EmployeeAuthenticationConnectionType = authenticationOptions.EmployeeAuthenticationConnectionType;
        });

        // Each interface gets an HTTP and a gRPC implementation. Single resolution returns the
        // gRPC one because it is registered last, and IEnumerable resolution returns both.
        services.AddSingleton<IEmployeeAuthenticationProvider, HttpEmployeeAuthenticationProvider>();
        services.AddSingleton<IEmployeeAuthenticationProvider, GrpcEmployeeAuthenticationProvider>();
        
        services.AddSingleton<IEmployeeAuthorizationProvider, HttpEmployeeAuthorizationProvider>();
        services.AddSingleton<IEmployeeAuthorizationProvider, GrpcEmployeeAuthorizationProvider>();
        
        services.AddSingleton<IAuthenticationConnectionFactory, AuthenticationConnectionFactory>();

        services
            .AddAuthentication(options =>
            {
                // Every default scheme names the employee scheme, so authenticate, challenge,
                // forbid, sign-in and sign-out all route to EmployeeAuthenticationHandler,
                // registered next with unchanged scheme options.
                options.DefaultScheme = AuthenticationDefaultKeys.AuthenticationScheme;
                options.DefaultAuthenticateScheme = AuthenticationDefaultKeys.AuthenticationScheme;
                options.DefaultChallengeScheme = AuthenticationDefaultKeys.AuthenticationScheme;
                options.DefaultForbidScheme = AuthenticationDefaultKeys.AuthenticationScheme;
                options.DefaultSignInScheme = AuthenticationDefaultKeys.AuthenticationScheme;
                options.DefaultSignOutScheme = AuthenticationDefaultKeys.AuthenticationScheme;
            })
            .AddScheme<EmployeeAuthenticationSchemeOptions, EmployeeAuthenticationHandler>(AuthenticationDefaultKeys.AuthenticationScheme, o => { });
        
        // Both clients target AuthenticationUrl, but only the authentication client is given AES
        // sign authentication.
        services.AddGrpcClientService<ElreRaEmployeeAuthenticationGrpcProvider.ElreRaEmployeeAuthenticationGrpcProviderClient>(options => SetClientOptions(options, authenticationOptions, authenticationOptions.AuthenticationUrl!,true));
        services.AddGrpcClientService<ElreRaEmployeeAuthorizationGrpcProvider.ElreRaEmployeeAuthorizationGrpcProviderClient>(options => SetClientOptions(options, authenticationOptions, authenticationOptions.AuthenticationUrl!));

        return services;
    }

    /// <summary>
    /// The endpoint is always set. With useSignAuthentication false, its default, the interceptor
    /// and sign settings keep whatever GrpcClientOptions already holds.
    /// </summary>
    private static void SetClientOptions(GrpcClientOptions options, AesSignBase aesSign, string endpoint,bool useSignAuthentication=false)
    {
        options.Endpoint = endpoint;
        if (useSignAuthentication)
        {
            // Sign mode turns the authentication interceptor off and copies the IV and key as
            // given, including null when the caller set neither.
            options.UseAuthenticationGrpcClientInterceptor = false;
            options.SignAuthenticationType = SignAuthenticationType.Aes;
            options.AesSignOptions = new AesSignOptions
            {
                Iv = aesSign.AesIv,
                SecurityKey = aesSign.AesSecurityKey
            };
        }
    }
}
