/*
 * Registers infrastructure services: the open generic adapter providers as transient, one shared
 * RecyclableMemoryStreamManager, and an IProcessLauncher registration per OS platform through
 * AddSingletonForOS, plus a helper that adds a typed singleton cache.
 */
using Belvara.Infra.Adapters;
using Belvara.Common.Extensions;
using Belvara.Infra.Proc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Caching.Memory;

namespace Belvara.Infra;

public static class InfraServices
{
	public static IServiceCollection AddBelvaraInfra(this IServiceCollection services)
	{
		return services
			.AddTransient(typeof(AdapterProvider<,>))
			.AddTransient(typeof(MultiAdapterProvider<,>))
			.AddSingleton(new Microsoft.IO.RecyclableMemoryStreamManager())
			.AddSingletonForOS<IProcessLauncher, ProcessLauncherWindows>(System.Runtime.InteropServices.OSPlatform.Windows)
			.AddSingletonForOS<IProcessLauncher, ProcessLauncherUnix>(System.Runtime.InteropServices.OSPlatform.OSX)
			.AddSingletonForOS<IProcessLauncher, ProcessLauncherUnix>(System.Runtime.InteropServices.OSPlatform.Linux);
	}

	public static IServiceCollection AddCache<TKey, TEntry>(this IServiceCollection services, MemoryCacheOptions options, MemoryCacheEntryOptions defaultEntryOptions) where TEntry : class
	{
		// ActivatorUtilities takes options and defaultEntryOptions as explicit arguments and
		// resolves any other constructor parameters from the container, and the result is held as
		// a singleton for IMemoryCache<TKey, TEntry>.
		return services.AddSingleton<IMemoryCache<TKey, TEntry>>(sp => ActivatorUtilities.CreateInstance<MemoryCache<TKey, TEntry>>(sp, options, defaultEntryOptions));
	}
}
