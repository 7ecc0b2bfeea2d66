/*
 * Whether an account comes from a login or from a product key.
 */
namespace Belvara.Core.Models
{
    public enum AccountKind
    {
        MembrecoLogin,
        ProductKey,
    }
}
