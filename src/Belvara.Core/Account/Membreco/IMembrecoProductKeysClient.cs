/*
 * RestEase interface with two POST calls that send product key metadata as the request body to
 * activate or deactivate a key.
 */
using System.Threading.Tasks;
using RestEase;

namespace Belvara.Core.Account.Membreco
{
    public interface IMembrecoProductKeysClient
    {
        [Post("/api/v1/product-keys/activate")]
        Task Activate([Body] MembrecoProductKeyMetadata metadata);

        [Post("/api/v1/product-keys/deactivate")]
        Task Deactivate([Body] MembrecoProductKeyMetadata metadata);
    }
}
