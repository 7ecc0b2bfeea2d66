/*
 * Builds a lookup from each adapter's Key to that adapter, so callers fetch one adapter per key,
 * either optionally or with ComponentNotFoundException on a miss.
 */
using System.Linq;
using Belvara.Infra.Api.Adapters;
using Belvara.Infra.Exceptions;
using System.Collections.Generic;

namespace Belvara.Infra.Adapters;

public class AdapterProvider<TKey, TAdapter> where TAdapter : IAdapter<TKey>
{
	private readonly Dictionary<TKey, TAdapter> _adapters;

	public AdapterProvider(IEnumerable<TAdapter> adapters)
	{
		// ToDictionary throws if two adapters share the same Key.
		_adapters = adapters.ToDictionary(x => x.Key);
	}

	public IEnumerable<TKey> Keys => _adapters.Keys;

	public IEnumerable<TAdapter> All => _adapters.Values;

	public TAdapter? GetAdapter(TKey key)
	{
		return _adapters.GetValueOrDefault(key);
	}

	public TAdapter GetRequiredAdapter(TKey key)
	{
		var adapter = GetAdapter(key);
		if (adapter == null) throw new ComponentNotFoundException(typeof(TAdapter).FullName!, key.ToString()!);
		return adapter;
	}
}
