// Stand-in for SpiderEye's bridge types and its service registrations (see Application.cs).

using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SpiderEye;
using SpiderEye.Bridge.Models;

namespace SpiderEye.Native
{
    public static class SpiderEyeInitializer
    {
        /// <summary>
        /// Does nothing here; SpiderEye's initializer prepares the native platform before any
        /// window is created.
        /// </summary>
        public static void Init()
        {
        }
    }
}

namespace SpiderEye.Bridge
{
    public interface IWebviewBridge
    {
        event EventHandler<string> MissingClientImplementationDetected;
    }

    public class ErrorMapper
    {
        public virtual ApiResultModel MapErrorToApiResult(Exception exception) => new()
        {
            Success = false,
            Error = exception.Message,
            ErrorTypeName = exception.GetType().Name,
            ErrorDetail = exception.StackTrace,
        };
    }

    public class ClientServiceProxy : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            Application.Write(new JObject
            {
                ["event"] = method!.DeclaringType!.Name + "." + method.Name,
                ["value"] = Application.ToToken(args is { Length: > 0 } ? args[0] : null),
            });
            return method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
        }
    }
}

namespace SpiderEye.Bridge.Models
{
    public class ApiResultModel
    {
        public object? Value { get; set; }

        public bool Success { get; set; }

        public string? Error { get; set; }

        public string? ErrorTypeName { get; set; }

        public string? ErrorDetail { get; set; }

        public bool IsUiFriendlyError { get; set; }
    }
}

namespace SpiderEye.Bridge.ClientServicesSupport
{
    public enum BridgeClientServiceCallMode
    {
        Broadcast,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class BridgeClientMethodAttribute : Attribute
    {
        /// <summary>
        /// Both arguments are ignored; client calls go out as events, as ClientServiceProxy writes
        /// them.
        /// </summary>
        public BridgeClientMethodAttribute(BridgeClientServiceCallMode callMode, string? name)
        {
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class SpiderEyeServiceCollectionExtensions
    {
        public static IServiceCollection AddSpidereyeBridgeScoped<T>(this IServiceCollection services)
            where T : class
        {
            return services.AddScoped<T>().AddSingleton(new BridgeHandler(typeof(T)));
        }

        public static IServiceCollection AddSpidereyeBridgeSingleton<T>(this IServiceCollection services)
            where T : class
        {
            return services.AddSingleton<T>().AddSingleton(new BridgeHandler(typeof(T)));
        }

        public static IServiceCollection AddSpidereyeBridgeClientService<T>(this IServiceCollection services)
            where T : class
        {
            // Each client service is a proxy that writes every call as an event line on standard
            // output; SpiderEye passes such calls on to the page's script.
            return services.AddSingleton(_ => DispatchProxy.Create<T, SpiderEye.Bridge.ClientServiceProxy>());
        }
    }
}
