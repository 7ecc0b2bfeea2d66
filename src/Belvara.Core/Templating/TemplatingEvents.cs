/*
 * Announces that the template globals changed, flagging whether this is the initial load at
 * service construction or a later provider update.
 */
namespace Belvara.Core.Templating;

public class TemplatingEvents
{
	public event EventHandler<TemplatingEventArgs>? TemplateContextChanged;

	internal void OnTemplateContextChanged(bool initial)
	{
		this.TemplateContextChanged?.Invoke(this, new TemplatingEventArgs(initial));
	}
}

public class TemplatingEventArgs : EventArgs
{
	public TemplatingEventArgs(bool isInitialLoad)
	{
		this.IsInitialLoad = isInitialLoad;
	}

	public bool IsInitialLoad { get; }
}
