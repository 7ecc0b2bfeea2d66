/*
 * Event argument carrying one InvokerMessage, fixed at construction.
 */
using System;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Invoker;

public class MessageEventArgs(InvokerMessage message) : EventArgs
{
    public InvokerMessage Message { get; } = message;
}
