/*
 * How a user message is shown: as a toast, a popup or a tile.
 */
namespace Belvara.Core.Models
{
    public enum UserMessageType
    {
        Toast,
        Popup,
        Tile,
    }
}
