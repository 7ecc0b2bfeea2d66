/*
 * Identifies a product-key activation by the key's JWT id and the installation id.
 */
using RestEase;

namespace Belvara.Core.Account.Membreco;

public record MembrecoProductKeyMetadata(string Jti, Guid InstallationId);
