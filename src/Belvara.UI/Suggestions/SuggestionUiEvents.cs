/*
 * Forwards suggestion changes to the UI client. Register subscribes to SuggestionsChanged. On each
 * event, the core suggestions are mapped into UI suggestion models and wrapped in new event args
 * that keep the original External flag.
 */
using Belvara.Core;
using Belvara.Core.Models;
using Belvara.Core.Suggestions;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;
using UiSuggestion = Belvara.UI.Models.Suggestions.Suggestion;

namespace Belvara.UI.Suggestions;

public class SuggestionUiEvents : IUiEventService
{
    private readonly SuggestionEvents _events;
    private readonly ISuggestionClientService _clientService;
    private readonly SuggestionMapper _mapper;

    public SuggestionUiEvents(SuggestionEvents events, ISuggestionClientService clientService, SuggestionMapper mapper)
    {
        _events = events;
        _clientService = clientService;
        _mapper = mapper;
    }

    public void Register()
    {
        _events.SuggestionsChanged += SuggestionsChanged;
    }

    /// <summary>
    /// async void fits the event signature, and the client call is awaited only inside the handler,
    /// so the event raiser does not wait for delivery.
    /// </summary>
    private async void SuggestionsChanged(object sender, Core.DataEventArgs<IReadOnlyCollection<Suggestion>> e)
    {
        var args = new DataEventArgs<IReadOnlyCollection<UiSuggestion>>(_mapper.MapToUiSuggestions(e.Data), e.External);

        await _clientService.SuggestionsChanged(args);
    }
}
