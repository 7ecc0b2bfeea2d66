/*
 * Reach the host's service container from a binding context. An IHost must be resolvable there, or
 * GetRequiredService throws.
 */
using System.CommandLine.Binding;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Belvara.Cli.Extensions;

internal static class BindingContextExtensions
{
	public static IServiceProvider GetAppServices(this BindingContext ctx) => ctx.GetRequiredService<IHost>().Services;

	/// <summary>
	/// Throws when T is not registered in the host's container.
	/// </summary>
	public static T GetRequiredAppService<T>(this BindingContext ctx) => ctx.GetAppServices().GetRequiredService<T>();
}
