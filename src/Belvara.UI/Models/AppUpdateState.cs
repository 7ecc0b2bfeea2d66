/*
 * Pairs the updater's state with the appcast item it refers to; both are fixed at construction.
 */
using Belvara.Core.Models;
using Belvara.Core.Updater;

namespace Belvara.UI.Models;

public class AppUpdateState
{
  public AppUpdateState(AutoUpdaterState state, AppCastItem item)
  {
    this.State = state;
    this.Item = item;
  }

  public AutoUpdaterState State { get; }
  public AppCastItem Item { get; }
}
