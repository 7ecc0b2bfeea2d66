/*
 * A plain exception with no message or localized text, which only this assembly can construct.
 */
using System;

namespace Belvara.Core.Exceptions
{
    public class NoAuthConfiguredException : Exception
    {
        internal NoAuthConfiguredException() : base()
        {
        }
    }
}
