/*
 * Wraps the actions attached to an error; only this assembly can construct it, and the list is
 * fixed afterwards.
 */
using Belvara.Common.Exceptions;

namespace Belvara.UI.Models;

public class ErrorDetails
{
  internal ErrorDetails(IReadOnlyCollection<BelvaraExceptionAction> actions)
  {
    this.Actions = actions;
  }

  public IReadOnlyCollection<BelvaraExceptionAction> Actions { get; }
}
