/*
 * Editor help for code text: a fixed list of suggestions, inlay hints for code, and hover and
 * signature info at a source position.
 */
using System.Collections.Generic;
using Belvara.Core.Models;

namespace Belvara.Core.Suggestions
{
    public interface ISuggestionProvider
    {
        IReadOnlyCollection<Suggestion> Suggestions { get; }

        IEnumerable<CodeInlayHint> ListInlayHints(string code);

        CodeHoverInfo GetHoverInfo(string code, SourcePosition position);

        SignatureInfo GetSignatureInfo(string code, SourcePosition position);
    }
}
