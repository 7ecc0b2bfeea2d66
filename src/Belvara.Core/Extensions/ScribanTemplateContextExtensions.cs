/*
 * Stores an IServiceProvider in a Scriban TemplateContext's Tags and reads it back, so template
 * functions can resolve services from the context they run in.
 */
using Scriban;
using System;

namespace Belvara.Core.Extensions
{
    public static class ScribanTemplateContextExtensions
    {
        const string KreyTagPrefix = "belvara-";
        const string ServiceProviderTagKey = "sp";

        public static IServiceProvider GetServiceProvider(this TemplateContext ctx)
            => ctx.GetTag<IServiceProvider>(ServiceProviderTagKey);

        internal static void SetServiceProvider(this TemplateContext ctx, IServiceProvider sp)
            => ctx.SetTag(ServiceProviderTagKey, sp);

        /// <summary>
        /// Keys get the prefix, so the provider is stored under "belvara-sp". Reading it before
        /// SetServiceProvider has run fails the lookup.
        /// </summary>
        static T GetTag<T>(this TemplateContext ctx, string key)
            => (T)ctx.Tags[KreyTagPrefix + key]!;

        static void SetTag(this TemplateContext ctx, string key, object obj)
            => ctx.Tags[KreyTagPrefix + key] = obj;
    }
}
