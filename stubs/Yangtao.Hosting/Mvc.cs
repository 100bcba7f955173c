// Stand-in for the outside Yangtao.Hosting packages (not served): MVC document descriptions and
// the forbid result.
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Yangtao.Hosting.Mvc.Abstractions
{
    /// <summary>
    /// Descriptions of controllers and actions.
    /// </summary>
    public interface IApplicationDocumentProvider
    {
        string GetControllerDescription(TypeInfo typeInfo);

        string GetActionDescription(MethodInfo methodInfo);
    }

    /// <summary>
    /// Reads the summary of a controller or action from the XML documentation file beside its
    /// assembly; a member without one gives an empty string.
    /// </summary>
    public class ApplicationDocumentProvider : IApplicationDocumentProvider
    {
        private readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> _documents = new();

        public string GetControllerDescription(TypeInfo typeInfo) => GetSummary(typeInfo.Assembly, "T:" + GetName(typeInfo));

        public string GetActionDescription(MethodInfo methodInfo)
        {
            var parameters = methodInfo.GetParameters();
            string member = $"M:{GetName(methodInfo.DeclaringType!)}.{methodInfo.Name}";
            if (parameters.Length > 0) member += $"({string.Join(",", parameters.Select(a => GetName(a.ParameterType)))})";
            return GetSummary(methodInfo.Module.Assembly, member);
        }

        private static string GetName(Type type) => (type.FullName ?? type.Name).Replace('+', '.');

        private string GetSummary(Assembly assembly, string member)
        {
            var document = _documents.GetOrAdd(assembly, LoadDocument);
            return document.TryGetValue(member, out var summary) ? summary : string.Empty;
        }

        private static Dictionary<string, string> LoadDocument(Assembly assembly)
        {
            string path = Path.ChangeExtension(assembly.Location, ".xml");
            if (!File.Exists(path)) return new Dictionary<string, string>();
            return XDocument.Load(path).Descendants("member")
                .ToDictionary(a => (string)a.Attribute("name")!, a => a.Element("summary")?.Value.Trim() ?? string.Empty);
        }
    }
}

namespace Yangtao.Hosting.Mvc.HttpResponseResult.HttpResult
{
    /// <summary>
    /// 403 Forbidden carrying its message as the body.
    /// </summary>
    public class HttpForbidResult : ObjectResult
    {
        public HttpForbidResult(string message) : base(message)
        {
            StatusCode = StatusCodes.Status403Forbidden;
        }
    }
}
