// Stand-in for the outside Yangtao.Hosting packages (not served): JSON request content.
using System.Text;
using Newtonsoft.Json;

namespace Yangtao.Hosting.Common;

/// <summary>
/// HTTP content holding its object serialized as JSON.
/// </summary>
public class JsonContent : StringContent
{
    public JsonContent(object value) : base(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json")
    {
    }
}
