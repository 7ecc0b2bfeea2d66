/*
 * Byte-array cache addressed by a type and key pair; Get's result is nullable, and Purge takes any
 * number of types.
 */
using System.Threading.Tasks;

namespace Belvara.Core.Api.Cache;

public enum CachePurgerPriority
{
    Default = 0,
    CleanUpDatabase = 1
}

public interface ICacheService
{
    Task<byte[]?> Get(string type, string key);

    Task Store(string type, string key, byte[] value);

    Task Purge(params string[] types);
}
