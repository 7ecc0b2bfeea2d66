/*
 * Class-only attribute carrying the script namespace that ReflectionScriptApiDescriptor reads.
 */
using System;

namespace Belvara.Core.Api.Scripting;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ScriptApiAttribute(string scriptNamespace) : Attribute
{
    public string ScriptNamespace { get; } = scriptNamespace;
}
