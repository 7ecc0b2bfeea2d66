/*
 * Typed cache contract over Microsoft.Extensions.Caching.Memory, keyed by TKey with TValue values;
 * optionsFn lets a caller derive entry options from the freshly created value.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Caching.Memory;

namespace Belvara.Infra;

public interface IMemoryCache<TKey, TValue>
{
	TValue this[TKey key] { get; set; }

	TValue GetValue(TKey key);
	TValue GetOrCreate(TKey key, Func<TKey, TValue> valueProvider, Func<TKey, TValue, MemoryCacheEntryOptions>? optionsFn = null);
	Task<TValue> GetOrCreateAsync(TKey key, Func<TKey, Task<TValue>> valueProvider, Func<TKey, TValue, MemoryCacheEntryOptions>? optionsFn = null);
	/// <summary>
	/// The out value is non-null whenever this returns true.
	/// </summary>
	bool TryGetValue(TKey key, [NotNullWhen(true)] out TValue? value);
	void SetValue(TKey key, TValue value);
	void SetValue(TKey key, TValue value, MemoryCacheEntryOptions entryOptions);
	void Remove(TKey key);
	void Clear();
}
