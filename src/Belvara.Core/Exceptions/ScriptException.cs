/*
 * Reports failed script runs. The base type copies a ClearScript engine error's details into
 * Details, while the timeout subtype builds Details from a localized format holding whole seconds.
 */
using Belvara.Common;
using Belvara.Common.Exceptions;
using Belvara.Core.Resources;
using Microsoft.ClearScript;
using System;

namespace Belvara.Core.Exceptions
{
    using _Strings = Strings;

    public class ScriptException : BelvaraException
    {
        internal ScriptException(ScriptEngineException inner)
            : base(inner, "Script execution failure", _Strings.Exceptions_ScriptException)
        {
            Details = inner.ErrorDetails;
        }

        /// <summary>
        /// Lets subclasses supply the Details text directly, with no ScriptEngineException.
        /// </summary>
        protected ScriptException(string details)
            : base("Script execution failure", _Strings.Exceptions_ScriptException)
        {
            this.Details = details;
        }
    }

    public class ScriptTimeoutException : ScriptException
    {
        /// <summary>
        /// The timeout is truncated to whole seconds; for example, 90.9 seconds gives 90, and
        /// anything under one second gives 0.
        /// </summary>
        internal ScriptTimeoutException(TimeSpan timeout)
            : base(string.Format(System.Globalization.CultureInfo.CurrentCulture, ExceptionMessageFormat, (int)timeout.TotalSeconds))
        {
        }

        static readonly System.Text.CompositeFormat ExceptionMessageFormat =
            System.Text.CompositeFormat.Parse(_Strings.Exceptions_ScriptException_Timeout);
    }
}
