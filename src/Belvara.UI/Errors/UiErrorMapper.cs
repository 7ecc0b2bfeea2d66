using Belvara.Common.Exceptions;
using Belvara.UI.Models;
using Riok.Mapperly.Abstractions;
using SpiderEye.Bridge;
using SpiderEye.Bridge.Models;

namespace Belvara.UI.Errors;

[Mapper]
public partial class UiErrorMapper : ErrorMapper
{
  /// <summary>
  /// Non-Belvara exceptions keep the base mapping; Belvara exceptions are marked UI-friendly and carry
  /// a localized message, details and available actions.
  /// </summary>
  public override ApiResultModel MapErrorToApiResult(Exception exception)
  {
    var baseResult = base.MapErrorToApiResult(exception);

    if (exception is not BelvaraException belvaraException)
    {
      return baseResult;
    }

    baseResult.IsUiFriendlyError = true;
    baseResult.Error = belvaraException.LocalizedMessage;
    baseResult.ErrorDetail = belvaraException.Details;
    baseResult.Value = MapToDetails(belvaraException);

    return baseResult;
  }

  private ErrorDetails MapToDetails(BelvaraException ex)
  {
    return new ErrorDetails(ex.Actions);
  }
}
