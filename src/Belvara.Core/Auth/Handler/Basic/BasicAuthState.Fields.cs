namespace Belvara.Core.Auth.Handler.Basic;

public partial class BasicAuthState
{
    private const string BasicAuthPrefix = "Basic";

    /// <summary>
    /// Starts empty rather than null before any auth has run.
    /// </summary>
    public string NonPrefixedAuthValue { get; set; } = string.Empty;
}
