/*
 * Reflection-based type descriptor that also reports a script namespace. ScriptNamespace reads the
 * type's ScriptApiAttribute on every access and throws InvalidOperationException when the
 * attribute is absent.
 */
using System;
using System.Dynamic;
using System.Reflection;
using Belvara.Core.Api.Typings;

namespace Belvara.Core.Api.Scripting;

public class ReflectionScriptApiDescriptor : ReflectionTypeDescriptor, IScriptApiDescriptor
{
    public ReflectionScriptApiDescriptor(Type type, IServiceProvider sp, object? state)
        : base(type, sp, state)
    {
    }

    public string ScriptNamespace =>
        ClrType.GetCustomAttribute<ScriptApiAttribute>()?.ScriptNamespace
        ?? throw new InvalidOperationException("Tried to register a script api which does not have the ScriptApiAttribute");
}
