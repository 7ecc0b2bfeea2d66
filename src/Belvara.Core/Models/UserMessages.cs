/*
 * Mutable container for a list of user messages, which starts empty rather than null.
 */
namespace Belvara.Core.Models;

public class UserMessages
{
    public List<UserMessage> Messages { get; set; } = [];
}
