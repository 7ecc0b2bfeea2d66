namespace Belvara.Core.Crypto;

public class RS256Signer
{
}
