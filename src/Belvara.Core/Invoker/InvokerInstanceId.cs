/*
 * Wraps an invoker instance's integer id in its own value type.
 */
namespace Belvara.Core.Invoker;

public record struct InvokerInstanceId(int Id);
