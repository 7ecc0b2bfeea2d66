namespace Belvara.Core.Models.StatusMessages;

/// <summary>
/// Pairs a status message category with an id that defaults to zero.
/// </summary>
public record struct StatusMessageCategoryId(StatusMessageCategory Category, int Id = 0);
