/*
 * Client callback that receives the updated suggestions collection with event metadata.
 */
using Belvara.Core;
using Belvara.UI.Models.Suggestions;

namespace Belvara.UI.ClientServices;

public interface ISuggestionClientService
{
    Task SuggestionsChanged(DataEventArgs<IReadOnlyCollection<Suggestion>> suggestions);
}
