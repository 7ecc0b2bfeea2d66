using System.Collections.Generic;
using System.Linq;
using Belvara.Core.Models;
using Riok.Mapperly.Abstractions;
using UiCodeHoverInfo = Belvara.UI.Models.Suggestions.CodeHoverInfo;
using UiCodeInlayHint = Belvara.UI.Models.Suggestions.CodeInlayHint;
using UiSignatureInfo = Belvara.UI.Models.Suggestions.SignatureInfo;
using UiSuggestion = Belvara.UI.Models.Suggestions.Suggestion;

namespace Belvara.UI.Mapping;

/// <summary>
/// Mapper for <see cref="Suggestion"/>s and derived.
/// </summary>
[Mapper]
public sealed partial class SuggestionMapper : BaseMapper
{
    /// <summary>
    /// Maps a <see cref="Suggestion"/> to a <see cref="UiSuggestion"/>.
    /// </summary>
    /// <param name="suggestion">The suggestion to map.</param>
    /// <returns>The mapped suggestion.</returns>
    public UiSuggestion MapToUiSuggestion(Suggestion suggestion) => new()
    {
        FullName = suggestion.FullName,
        Name = suggestion.Name,
        ParentName = suggestion.ParentName,
        Details = suggestion.Details,
        Documentation = suggestion.Documentation,
        Deprecated = suggestion.Deprecated,
        HoverInfos = suggestion.HoverInfos,
        Parameters = suggestion.Parameters?.Select(x => MapToUiSuggestionParameter(x)).ToArray(),
        Type = (Models.Suggestions.SuggestionType)suggestion.Type,
    };

    /// <summary>
    /// Maps a collection of <see cref="Suggestion"/> to a list of <see cref="UiSuggestion"/>.
    /// </summary>
    /// <param name="suggestions">The suggestions to map.</param>
    /// <returns>The mapped suggestions.</returns>
    public List<UiSuggestion> MapToUiSuggestions(IEnumerable<Suggestion> suggestions) =>
        suggestions.Select(x => MapToUiSuggestion(x)).ToList();

    /// <summary>
    /// Maps a <see cref="SuggestionFunctionParameter" /> to a <see cref="SuggestionFunctionParameter" />.
    /// </summary>
    /// <param name="suggestionFunctionParameter">The parameter to map.</param>
    /// <returns>The mapped parameter.</returns>
    public Models.Suggestions.SuggestionFunctionParameter MapToUiSuggestionParameter(Core.Models.SuggestionFunctionParameter suggestionFunctionParameter) => new()
    {
        Name = suggestionFunctionParameter.Name,
        TypeFriendlyName = suggestionFunctionParameter.TypeFriendlyName,
        IsOptional = suggestionFunctionParameter.IsOptional,
        Signature = suggestionFunctionParameter.Signature,
        Documentation = suggestionFunctionParameter.Documentation,
    };

    /// <summary>
    /// Maps <see cref="CodeHoverInfo"/> to <see cref="UiCodeHoverInfo"/>.
    /// </summary>
    /// <param name="codeHoverInfo">The info to map.</param>
    /// <returns>The mapped info.</returns>
    public UiCodeHoverInfo MapToUiCodeHoverInfo(CodeHoverInfo codeHoverInfo) => new()
    {
        Suggestion = MapToUiSuggestion(codeHoverInfo.Suggestion),
        Range = codeHoverInfo.Range
    };

    /// <summary>
    /// Maps <see cref="SignatureInfo"/> to <see cref="UiSignatureInfo"/>.
    /// </summary>
    /// <param name="signatureInfo">The info to map.</param>
    /// <returns>The mapped info.</returns>
    public UiSignatureInfo MapToUiSignatureInfo(SignatureInfo signatureInfo) => new()
    {
        Signature = signatureInfo.Signature,
        Documentation = signatureInfo.Documentation,
        Parameters = signatureInfo.Parameters.Select(x => MapToUiSuggestionParameter(x)).ToArray(),
        ActiveParameter = signatureInfo.ActiveParameter
    };

    /// <summary>
    /// Maps <see cref="CodeInlayHint"/> to <see cref="UiCodeInlayHint"/>.
    /// </summary>
    /// <param name="codeInlayHint">The inlay hints to map.</param>
    /// <returns>The mapped inlay hints.</returns>
    public UiCodeInlayHint MapToUiCodeInlayHint(CodeInlayHint codeInlayHint) => new()
    {
        Text = codeInlayHint.Text,
        Position = codeInlayHint.Position
    };

    /// <summary>
    /// Maps a collection of <see cref="CodeInlayHint" /> to a list of <see cref="UiCodeInlayHint" />.
    /// </summary>
    /// <param name="codeInlayHints">The inlay hints to map.</param>
    /// <returns>The mapped inlay hints.</returns>
    public List<UiCodeInlayHint> MapToUiCodeInlayHints(IEnumerable<CodeInlayHint> codeInlayHints) =>
        codeInlayHints.Select(x => MapToUiCodeInlayHint(x)).ToList();
}
