/*
 * Immutable status message with its style, category and numeric id.
 */
namespace Belvara.Core.Models.StatusMessages;

public record StatusMessage(string LocalizedMessage, StatusMessageStyle Style, StatusMessageCategoryId CategoryId, int Id);
