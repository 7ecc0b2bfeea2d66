/*
 * Reports a response over the size limit. The message shows the plain numbers, while the resource
 * arguments use the sizes formatted by NumberFormatUtil.
 */
using Belvara.Common.Exceptions;
using Belvara.Common.Utils;
using Belvara.Rest.Core.Resources;

namespace Belvara.Rest.Core.Exceptions;

public class ResponseTooLargeException : BelvaraException
{
    public ResponseTooLargeException(long size, long maxSize)
        : base("The response size " + size + " exceeds the maximum of " + maxSize, Strings.Exceptions_ResponseTooLarge,
            NumberFormatUtil.FormatSize(size), NumberFormatUtil.FormatSize(maxSize))
    {
    }
}
