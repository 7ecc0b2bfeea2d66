/*
 * Registers read-only functions on a Scriban script object, either from a reflected method or from
 * a delegate that needs a service from the dependency injection container.
 */
using Microsoft.Extensions.DependencyInjection;
using Scriban.Runtime;
using System;
using System.Reflection;

namespace Belvara.Core.Extensions
{
    internal static class ScribanScriptObjectExtensions
    {
        internal static void SetFunctionWithInjectedService<TService, T>(this IScriptObject obj, string name, Func<TService, T> f)
            where TService : class
        {
            // The service is resolved on each call from the provider stored on the calling
            // TemplateContext. The call fails if no provider was stored or TService is not
            // registered.
            var wrappedF = new Func<Scriban.TemplateContext, T>(ctx
                => f(ctx.GetServiceProvider().GetRequiredService<TService>()));

            // https://github.com/lunet-io/scriban/blob/3cfe401f73bf2fa98ae7984dd82efb03db8a657b/src/Scriban/Runtime/DynamicCustomFunction.cs#L104
            obj.SetValue(name, DynamicCustomFunction.Create(wrappedF), readOnly: true);
        }

        internal static void SetFunction(this IScriptObject obj, string name, object? target, MethodInfo method)
            => obj.SetValue(name, DynamicCustomFunction.Create(target, method), readOnly: true);
    }
}
