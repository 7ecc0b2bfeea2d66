/*
 * Wraps an error raised while rendering a template, using its message as both the message and
 * Details.
 */
using Belvara.Common.Exceptions;
using System;

namespace Belvara.Core.Exceptions
{
    public class TemplateRenderException : BelvaraException
    {
        public TemplateRenderException(Exception inner)
            : base(inner, inner.Message, Belvara.Core.Resources.Strings.Exceptions_InvalidScribanTemplate)
        {
            this.Details = this.Message;
        }
    }
}
