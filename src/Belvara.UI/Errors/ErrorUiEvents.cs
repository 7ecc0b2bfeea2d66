/*
 * Forwards exceptions raised through ExceptionEvents.AsyncError to the client. Register subscribes
 * the handler, which maps each exception to an API result with UiErrorMapper and passes that
 * result to the error client service.
 */
using Belvara.Core;
using Belvara.Core.Exceptions;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;

namespace Belvara.UI.Errors;

public class ErrorUiEvents(ExceptionEvents events, UiErrorMapper errorMapper, IErrorClientService clientService) : IUiEventService
{
  private readonly ExceptionEvents _events = events;
  private readonly UiErrorMapper _errorMapper = errorMapper;
  private readonly IErrorClientService _clientService = clientService;

  public void Register()
  {
    _events.AsyncError += OnAsyncError;
  }

  private async void OnAsyncError(object? sender, DataEventArgs<Exception> e)
  {
    var error = _errorMapper.MapErrorToApiResult(e.Data);
    await _clientService.OnAsyncError(error);
  }
}
