/*
 * Holds saved window placement: a name, position, size and whether the window was maximised.
 */
namespace Belvara.Data.Models;

public class WindowInformation
{
    public string Name { get; set; } = string.Empty;
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public bool Maximised { get; set; }
}
