/*
 * Exposes a Scriban object under a key and raises an event when that object changes.
 */
using System;
using Scriban.Runtime;

namespace Belvara.Core.Templating.ScribanBelvaraApi
{
    public interface IScribanApiProvider
    {
        event EventHandler ScribanObjectChanged;

        ScribanKey ScribanKey { get; }

        IScriptObject ScribanObject { get; }
    }
}
