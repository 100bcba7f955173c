/*
 * Adds the endpoint, which AddEmployeeGrpcClient requires to be non-empty, to the AES settings.
 */
namespace ElreRa.Employee.GrpcClient;

public class EmployeeGrpcClientOptions : AesSignBase
{
    public string? Endpoint { get; set; }
}
