/*
 * Holds the AES IV and key that SetClientOptions copies into gRPC sign options.
 */
namespace ElreRa.Employee.GrpcClient;

public class AesSignBase
{
    public string? AesIv { get; set; }
    public string? AesSecurityKey { get; set; }
}
