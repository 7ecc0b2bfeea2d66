/*
 * Gives an adapter a read-only Key of covariant type TKey.
 */
namespace Belvara.Infra.Api.Adapters;

public interface IAdapter<out TKey>
{
	TKey Key { get; }
}
