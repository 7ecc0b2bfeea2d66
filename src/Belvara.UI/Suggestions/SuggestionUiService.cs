/*
 * Serves editor help to the UI from the suggestion provider: the current suggestions, inlay hints
 * for a code string, and hover and signature info at a position. Each method reads the request's
 * Code, plus Position where needed, asks the provider, and maps the result into UI models.
 */
using Belvara.Core.Suggestions;
using Belvara.UI.Mapping;
using Belvara.UI.Models.Suggestions;
using UiSuggestion = Belvara.UI.Models.Suggestions.Suggestion;

namespace Belvara.UI.Suggestions;

public class SuggestionUiService
{
    private readonly ISuggestionProvider _suggestionProvider;
    private readonly SuggestionMapper _mapper;

    public SuggestionUiService(ISuggestionProvider suggestionProvider, SuggestionMapper mapper)
    {
        _suggestionProvider = suggestionProvider;
        _mapper = mapper;
    }

    public IReadOnlyCollection<UiSuggestion> ListSuggestions()
    {
        return _mapper.MapToUiSuggestions(_suggestionProvider.Suggestions);
    }

    public List<CodeInlayHint> ListInlayHints(GetCodeMetaInfosRequest req)
    {
        var result = _suggestionProvider.ListInlayHints(req.Code);
        return _mapper.MapToUiCodeInlayHints(result);
    }

    public CodeHoverInfo GetCodeHoverInfos(GetCodeMetaInfosRequest req)
    {
        var result = _suggestionProvider.GetHoverInfo(req.Code, req.Position);
        // A null provider result means there is nothing to show, so null is returned instead of
        // being mapped.
        return result == null ? null : _mapper.MapToUiCodeHoverInfo(result);
    }

    public SignatureInfo GetSignatureInfo(GetCodeMetaInfosRequest req)
    {
        var result = _suggestionProvider.GetSignatureInfo(req.Code, req.Position);
        // Uses the same null pass-through as hover info: no signature from the provider gives
        // null.
        return result == null ? null : _mapper.MapToUiSignatureInfo(result);
    }
}
