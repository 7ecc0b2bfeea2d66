using System.Diagnostics.Tracing;

namespace Belvara.Core.Tracing
{
    /// <summary>
    /// The name starts with the prefix EventTracer uses to treat a source as its own.
    /// </summary>
    [EventSource(Name = "Belvara.Core")]
    public class BelvaraTracing : EventSource
    {
        public static readonly BelvaraTracing Log = new();

        private BelvaraTracing()
        {
        }

        /// <summary>
        /// Event IDs must match the number passed to WriteEvent.
        /// </summary>
        [Event(1)]
        // NOTE: no public is important to avoid warings!
        internal void ScriptMessage(string message) => WriteEvent(1, message);

        [Event(2)]
        // NOTE: no public is important to avoid warings!
        internal void Authorized(string authProvider, string authValue) => WriteEvent(2, authProvider, authValue);
    }
}
