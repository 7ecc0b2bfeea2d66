/*
 * Carries errors from background work to subscribers. OnAsyncError logs exceptions that are not
 * Belvara ones, then raises AsyncError for every exception.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Belvara.Core.Exceptions
{
    public class ExceptionEvents
    {
        readonly ILogger<ExceptionEvents> _logger;

        public ExceptionEvents(ILogger<ExceptionEvents> logger)
        {
            _logger = logger;
        }

        public event EventHandler<DataEventArgs<Exception>>? AsyncError;

        internal void OnAsyncError(Exception ex)
        {
            // BelvaraExceptions are expected user-facing errors, so only other types are logged as
            // errors here.
            if (ex is not Common.Exceptions.BelvaraException)
            {
                _logger.LogError(ex, "an unhandled async error occured");
            }

            // The external flag is always false here.
            var e = new DataEventArgs<Exception>(ex, false);
            AsyncError?.Invoke(this, e);
        }
    }
}
