/*
 * Groups adapters by Key so several can share one key, then returns the adapters for every
 * requested key, in the order the keys were passed.
 */
using System.Linq;
using System.Collections.Generic;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Infra.Adapters;

public class MultiAdapterProvider<TKey, TAdapter> where TAdapter : IAdapter<TKey>
{
	private readonly Dictionary<TKey, List<TAdapter>> _adapters;

	public MultiAdapterProvider(IEnumerable<TAdapter> adapters)
	{
		_adapters = adapters.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.ToList());
	}

	public IEnumerable<TKey> Keys => _adapters.Keys;

	public IEnumerable<TAdapter> GetAdapters(params TKey[] keys)
	{
		// A key with no adapters adds nothing to the result instead of throwing.
		return keys.SelectMany(k => (IEnumerable<TAdapter>?)_adapters.GetValueOrDefault(k) ?? Enumerable.Empty<TAdapter>());
	}
}
