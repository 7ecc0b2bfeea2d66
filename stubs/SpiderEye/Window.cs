// Stand-in for SpiderEye's Window and its small types (see Application.cs): a window that draws
// nothing, writes its page loads to standard output and keeps its position in
// Application.WindowInfoStorage.

using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using SpiderEye.Bridge;

namespace SpiderEye;

public delegate void CancelableEventHandler(object sender, CancelableEventArgs e);

public delegate void NavigatingEventHandler(object sender, NavigatingEventArgs e);

public sealed class Window(IServiceProvider serviceProvider) : IDisposable
{
    private (string Name, WindowInformation Information)? _position;

    public string Title { get; set; } = "";

    public bool UseBrowserTitle { get; set; }

    public bool EnableScriptInterface { get; set; }

    public string BackgroundColor { get; set; } = "";

    public AppIcon? Icon { get; set; }

    public Menu? Menu { get; set; }

    public bool CanResize { get; set; }

    public MacOsWindowOptions? MacOsOptions => null;

    public IWebviewBridge Bridge { get; } = new WebviewBridge();

    internal IServiceProvider ServiceProvider => serviceProvider;

    public event CancelableEventHandler? Closing;

    public event EventHandler? Closed;

    /// <summary>
    /// Handlers for Focused and Navigating are dropped and never run; SpiderEye raises these events
    /// when the window gains focus and on page navigation.
    /// </summary>
    public event EventHandler Focused { add { } remove { } }

    public event NavigatingEventHandler Navigating { add { } remove { } }

    public void LoadUrl(string url) => Application.Write(new JObject { ["navigate"] = url });

    public void Show()
    {
    }

    public void ShowModal(Window modal) => modal.Show();

    public void Close()
    {
        // The information saved is exactly what RestoreAndAutoSavePosition loaded or defaulted,
        // since nothing here moves or resizes the window; SpiderEye saves the window's actual
        // bounds.
        if (_position is var (name, information))
        {
            Application.WindowInfoStorage?.StoreWindowInformation(name, information);
        }

        var args = new CancelableEventArgs();
        Closing?.Invoke(this, args);
        if (!args.Cancel) Closed?.Invoke(this, EventArgs.Empty);
    }

    public void RestoreAndAutoSavePosition(string name, Size defaultSize)
    {
        _position = (name, Application.WindowInfoStorage?.LoadWindowInformation(name) ?? new WindowInformation
        {
            Bounds = new Rectangle { Width = (int)defaultSize.Width, Height = (int)defaultSize.Height },
        });
    }

    public Uri RegisterLocalDirectoryMapping(string directory) =>
        new(Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);

    public void Dispose()
    {
    }

    private sealed class WebviewBridge : IWebviewBridge
    {
        public event EventHandler<string> MissingClientImplementationDetected { add { } remove { } }
    }
}

public class MacOsWindowOptions
{
    public bool TransparentTitleBar { get; set; }
}

public class CancelableEventArgs : EventArgs
{
    public bool Cancel { get; set; }
}

public class NavigatingEventArgs(Uri url) : CancelableEventArgs
{
    public Uri Url { get; } = url;
}

public readonly struct Size(double width, double height)
{
    public double Width { get; } = width;

    public double Height { get; } = height;
}

public class Rectangle
{
    public int X { get; set; }

    public int Y { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }
}

public class WindowInformation
{
    public Rectangle Bounds { get; set; } = new();

    public bool Maximised { get; set; }
}

public interface IWindowStorage
{
    void StoreWindowInformation(string name, WindowInformation windowInformation);

    WindowInformation? LoadWindowInformation(string name);
}

public sealed class AppIcon
{
    private AppIcon()
    {
    }

    /// <summary>
    /// NoInlining keeps GetCallingAssembly pointing at the caller's assembly. The method only
    /// checks that a resource whose name starts with ns + name exists and loads no image; SpiderEye
    /// loads the icon.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static AppIcon FromResource(string name, string ns) =>
        Assembly.GetCallingAssembly().GetManifestResourceNames().Any(n => n.StartsWith(ns + name))
            ? new AppIcon()
            : throw new FileNotFoundException("No icon resource " + ns + name);
}

public sealed class Menu
{
    public MenuItemCollection MenuItems { get; } = new();
}

public class MenuItemCollection
{
    /// <summary>
    /// The new item is not added to this collection, so menus stay empty; SpiderEye adds it to the
    /// menu.
    /// </summary>
    public LabelMenuItem AddLabelItem(string label) => new();
}

public class LabelMenuItem
{
    public MenuItemCollection MenuItems { get; } = new();

    public event EventHandler Click { add { } remove { } }

    public void SetShortcut(ModifierKey modifier, Key key)
    {
    }

    public void SetSystemShortcut(SystemShortcut shortcut)
    {
    }
}

public static class MacOsMenuExtensions
{
    public static void AddMacOsEdit(this MenuItemCollection items)
    {
    }

    public static void AddMacOsWindow(this MenuItemCollection items)
    {
    }

    public static void AddMacOsSeparator(this MenuItemCollection items)
    {
    }

    public static void AddMacOsHide(this MenuItemCollection items)
    {
    }

    public static void AddMacOsHideOtherApplications(this MenuItemCollection items)
    {
    }

    public static void AddMacOsUnhideAllApplications(this MenuItemCollection items)
    {
    }
}

[Flags]
public enum ModifierKey
{
    Primary = 1,
    Shift = 2,
}

public enum Key
{
    Comma,
    A,
    C,
    D,
    E,
    I,
    K,
}

public enum SystemShortcut
{
    Quit,
    Help,
}
