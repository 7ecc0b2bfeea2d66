/*
 * Display style of a status message: success, progress or error.
 */
namespace Belvara.Core.Models.StatusMessages
{
    public enum StatusMessageStyle
    {
        Success,
        Progress,
        Error,
    }
}
