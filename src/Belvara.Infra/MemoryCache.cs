/*
 * Wraps a Microsoft.Extensions MemoryCache with typed keys and values, applying a default set of
 * entry options unless a caller supplies its own. Reads go through TryGetValue, which casts the
 * stored object back to TValue, and GetValue and the indexer build on it. The GetOrCreate methods
 * compute a value only on a miss and choose its options after the value exists. Disposing releases
 * the underlying cache.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Threading.Tasks;

namespace Belvara.Infra;

public class MemoryCache<TKey, TValue> : IMemoryCache<TKey, TValue>, IDisposable
{
	private readonly MemoryCacheEntryOptions _defaultEntryOptions;
	private readonly Microsoft.Extensions.Caching.Memory.MemoryCache _cache;

	public MemoryCache(MemoryCacheOptions options, MemoryCacheEntryOptions defaultEntryOptions)
	{
		_defaultEntryOptions = defaultEntryOptions;
		_cache = new Microsoft.Extensions.Caching.Memory.MemoryCache(options);
	}

	public TValue this[TKey key] { get => GetValue(key); set => SetValue(key, value); }

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public TValue GetValue(TKey key)
	{
		if (TryGetValue(key, out var result))
			return result;
		// A miss throws instead of returning default.
		throw new KeyNotFoundException();
	}

	public TValue GetOrCreate(TKey key, Func<TKey, TValue> valueProvider, Func<TKey, TValue, MemoryCacheEntryOptions>? optionsFn = null)
	{
		var result = _cache.GetOrCreate(key, entry =>
		{
			// entry.Key is typed object, so it is cast back; options are set after the value is
			// computed so optionsFn can base expiry on that value.
			var val = valueProvider(((TKey)entry.Key));
			entry.SetOptions(optionsFn?.Invoke(key, val) ?? _defaultEntryOptions);
			return val;
		});
		if (result is null) throw new InvalidOperationException("GetOrCreate returned null");
		return result;
	}

	public async Task<TValue> GetOrCreateAsync(TKey key, Func<TKey, Task<TValue>> valueProvider, Func<TKey, TValue, MemoryCacheEntryOptions>? optionsFn = null)
	{
		var result = await _cache.GetOrCreateAsync(key, async entry =>
		{
			var val = await valueProvider(((TKey)entry.Key));
			entry.SetOptions(optionsFn?.Invoke(key, val) ?? _defaultEntryOptions);
			return val;
		});
		if (result is null) throw new InvalidOperationException("GetOrCreate returned null");
		return result;
	}

	public bool TryGetValue(TKey key, [NotNullWhen(true)] out TValue? value)
	{
		if (_cache.TryGetValue(key!, out var result))
		{
			// A hit that holds null is treated as an error rather than a miss.
			value = (TValue)(result ?? throw new InvalidOperationException("TryGetValue returned true and null"));
			return true;
		}
		value = default;
		return false;
	}

	public void SetValue(TKey key, TValue value)
	{
		SetValue(key, value, _defaultEntryOptions);
	}

	public void SetValue(TKey key, TValue value, MemoryCacheEntryOptions entryOptions)
	{
		_cache.Set(key, value, entryOptions);
	}

	public void Remove(TKey key)
	{
		_cache.Remove(key!);
	}

	public void Clear()
	{
		// Compact(1.0) evicts 100 percent of the entries, which empties the cache.
		_cache.Compact(1.0);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!disposing) return;
		_cache.Dispose();
	}
}
