using Belvara.Data.Api.Models;

namespace Belvara.Cli.Api.Invoker;

/// <summary>
/// The key matches InvokerMessage.Type, which is the message's class name.
/// </summary>
public class CliInvokerMessageConsumerAdapter<TConsumer, TMessage>(TConsumer consumer)
    : ICliInvokerMessageConsumerAdapter
    where TConsumer : ICliInvokerMessageConsumer<TMessage>
    where TMessage : InvokerMessage
{
    public string Key => typeof(TMessage).Name;

    public void Consume(InvokerMessage message)
    {
        consumer.Consume((TMessage)message);
    }
}
