/*
 * Holds a signature's text, documentation, parameters and active parameter, all set once by an
 * assembly-internal constructor.
 */
namespace Belvara.Core.Models;

public class SignatureInfo
{
    internal SignatureInfo(string signature, string documentation, IReadOnlyCollection<SuggestionFunctionParameter> parameters, int activeParameter)
    {
        this.Signature = signature;
        this.Documentation = documentation;
        this.Parameters = parameters;
        this.ActiveParameter = activeParameter;
    }

    public string Signature { get; }

    public string Documentation { get; }

    public IReadOnlyCollection<SuggestionFunctionParameter> Parameters { get; }

    /// <summary>
    /// Passed through unchanged from the constructor; no range check ties it to Parameters.
    /// </summary>
    public int ActiveParameter { get; }
}
