using Riok.Mapperly.Abstractions;
using SpiderEye;

namespace Belvara.UI.Mapping;

/// <summary>
/// Mapper between window information.
/// </summary>
[Mapper]
public partial class WindowInformationMapping
{
    /// <summary>
    /// Maps the <see cref="WindowInformation" /> to data window.
    /// </summary>
    /// <param name="name">The window name.</param>
    /// <param name="windowInfo">The window information.</param>
    /// <returns>The data window.</returns>
    public Data.Models.WindowInformation MapToDataWindowInformation(string name, WindowInformation windowInfo)
    {
        // The bounds fill position and size. The maximised flag and the name are set afterwards
        // because the rectangle has neither.
        Data.Models.WindowInformation dataWindow = MapToDataWindowInformation(windowInfo.Bounds);
        dataWindow.Maximised = windowInfo.Maximised;
        dataWindow.Name = name;

        return dataWindow;
    }

    /// <summary>
    /// Maps <see cref="WindowInformation"/> from data window.
    /// </summary>
    /// <param name="windowInfo">The data window info information.</param>
    /// <returns>The window.</returns>
    public WindowInformation? MapFromDataWindowInformation(Data.Models.WindowInformation? windowInfo)
    {
        // A window with no saved information maps to null, so the caller can fall back to its
        // default placement.
        if (windowInfo == null)
        {
            return null;
        }

        // Rebuilds the bounds from the stored X, Y, Width and Height, mirroring
        // MapToDataWindowInformation.
        return new WindowInformation
        {
            Bounds = MapToRectangle(windowInfo),
            Maximised = windowInfo.Maximised
        };
    }

    private Data.Models.WindowInformation MapToDataWindowInformation(Rectangle rectangle) => new()
    {
        X = rectangle.X,
        Y = rectangle.Y,
        Width = rectangle.Width,
        Height = rectangle.Height,
    };

    private Rectangle MapToRectangle(Data.Models.WindowInformation windowInformation) => new()
    {
        X = windowInformation.X,
        Y = windowInformation.Y,
        Width = windowInformation.Width,
        Height = windowInformation.Height
    };
}
