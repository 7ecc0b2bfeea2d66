/*
 * Turns a script API descriptor into TypeScript declaration text: a "declare namespace" block
 * holding the descriptor's properties as declared variables and its methods as exported functions,
 * followed by an interface for each named type those members reference. Build runs one fresh
 * builder through BeginNamespace, member output and EndNamespace, in that order. AppendType
 * renders any type reference by trying an ordered chain of strategies. Named types are not
 * expanded where they are referenced: the first reference reserves a name and queues the type, and
 * EndNamespace later writes the queued interfaces. The _inNamespace flag switches member syntax
 * between top-level declarations and interface members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvara.Common;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Api.Typings;
using Belvara.Core.Models.Scripting;
using Belvara.Infra.Adapters;
using CommonUniqueNameBuilder = Belvara.Common.UniqueNameBuilder;

namespace Belvara.Core.Scripting.Declarations;

internal class ScriptApiDeclarationBuilder
{
    private const string DelegateInvokeMethodName = "Invoke";

    /// <summary>
    /// Used both to render primitive types directly and to decide whether a dictionary's key and
    /// value types can become a mapped type; every numeric type, including long, ulong and decimal,
    /// becomes "number".
    /// </summary>
    private static readonly Dictionary<Type, string> ClrTypeScriptTypeMapping = new()
    {
        { typeof(bool), "boolean" },
        { typeof(byte), "number" },
        { typeof(sbyte), "number" },
        { typeof(decimal), "number" },
        { typeof(double), "number" },
        { typeof(float), "number" },
        { typeof(int), "number" },
        { typeof(uint), "number" },
        { typeof(long), "number" },
        { typeof(ulong), "number" },
        { typeof(short), "number" },
        { typeof(ushort), "number" },
        { typeof(string), "string" },
        { typeof(char), "string" },
        { typeof(byte[]), "Uint8Array" },
        { typeof(void), "void" },
        { typeof(object), "any" },
    };

    /// <summary>
    /// Keyed by FullName, so every later reference to the same type reuses the reserved name and
    /// the type is queued at most once; AppendInterface reads the name back for the interface
    /// header.
    /// </summary>
    private readonly Dictionary<string, string> _builtTypeNamesByFullName = new();
    private readonly CommonUniqueNameBuilder _nameBuilder = new();
    /// <summary>
    /// Filled by TryAppendNamedType and drained by EndNamespace.
    /// </summary>
    private readonly Queue<ITypeDescriptor> _typesToBuild = new();

    /// <summary>
    /// True only while writing top-level namespace members; AppendInterface clears it for the
    /// members of an interface body.
    /// </summary>
    private bool _inNamespace;

    /// <summary>
    /// Instances are created only by Build, so the name map, queue and flag start empty for each
    /// declaration.
    /// </summary>
    private ScriptApiDeclarationBuilder()
    {
    }

    /// <summary>
    /// EndNamespace must run last because it writes the interfaces queued while properties and
    /// methods were rendered; the result is tagged as a namespace declaration at an in-memory URI
    /// built from the namespace name.
    /// </summary>
    internal static ScriptTypeDeclaration Build(IScriptApiDescriptor t)
    {
        var sb = new Common.Utils.IndentionStringBuilder(indention: "  ");
        var builder = new ScriptApiDeclarationBuilder();
        builder.BeginNamespace(sb, t.ScriptNamespace);
        builder.AppendProperties(sb, t);
        builder.AppendMethods(sb, t);
        builder.EndNamespace(sb);

        var result = sb.ToString();

        var location = new Uri($"inmemory://belvara-script-api/{t.ScriptNamespace}");
        return new(location, t.ScriptNamespace, ScriptTypeDeclarationType.Namespace, result);
    }

    private void BeginNamespace(Common.Utils.IndentionStringBuilder sb, string name)
    {
        sb.Append("declare namespace ").Append(name).AppendLine(" {")
            .Indent()
            .AppendLine();

        _inNamespace = true;
    }

    private void EndNamespace(Common.Utils.IndentionStringBuilder sb)
    {
        // AppendInterface can queue further named types while rendering members, and TryDequeue
        // picks them up in the same loop; it ends once an interface adds no unseen type, which the
        // FullName check guarantees eventually for self-referencing types.
        while (_typesToBuild.TryDequeue(out var type))
        {
            AppendInterface(sb, type);
        }

        sb.Dedent()
            .AppendLine()
            .AppendLine("}");

        _inNamespace = false;
    }

    private void AppendType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        // The first strategy that accepts the type wins, so order is precedence: a dictionary with
        // mappable key and value becomes a mapped type before the tuple and enumerated checks see
        // it, an explicit TypeScriptType overrides the delegate, CLR and named renderings, and the
        // last two split on whether Name is null.
        if (
            TryAppendDictionaryType(sb, t) ||
            TryAppendTupleType(sb, t) ||
            TryAppendEnumeratedType(sb, t) ||
            TryAppendTypeScriptType(sb, t) ||
            TryAppendFunctionType(sb, t) ||
            TryAppendKnownClrType(sb, t) ||
            TryAppendAnonymousType(sb, t) ||
            TryAppendNamedType(sb, t))
        {
            return;
        }

        throw new InvalidOperationException($"Cannot handle type {t}");
    }

    private bool TryAppendNamedType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        if (t.Name == null)
        {
            return false;
        }

        // A type already seen, whether already written or still queued, is referenced by its
        // reserved name.
        if (_builtTypeNamesByFullName.TryGetValue(t.FullName, out var existingName))
        {
            sb.Append(existingName);
            return true;
        }

        // The name is registered before the interface is written, so a member that refers back to
        // this type finds the entry instead of queuing it again.
        var name = _nameBuilder.New(t.Name);
        sb.Append(name);
        _typesToBuild.Enqueue(t);
        _builtTypeNamesByFullName[t.FullName] = name;

        return true;
    }

    private bool TryAppendAnonymousType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        // only for anonymous types
        if (t.Name != null)
        {
            return false;
        }

        // Anonymous types have no name to reference, so their members are written inline as an
        // object type with no interface header.
        AppendInterface(sb, t, false);

        return true;
    }

    private bool TryAppendTypeScriptType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        if (t.TypeScriptType == null)
        {
            return false;
        }

        sb.Append(t.TypeScriptType);
        return true;
    }

    private bool TryAppendKnownClrType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        if (t.ClrType is not { } clrType || !ClrTypeScriptTypeMapping.TryGetValue(clrType, out var tsType))
        {
            return false;
        }

        sb.Append(tsType);
        return true;
    }

    private bool TryAppendEnumeratedType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        if (!t.IsEnumerated || t.GetEnumeratedType() is not { } enumeratedType)
        {
            return false;
        }

        // An enumerable that is neither array nor list, with int elements, becomes
        // "Iterable<number>"; a list or array of int becomes "number[]"; the element type goes
        // through AppendType, so it may be a named or nested type.
        if (t is { IsEnumerated: true, IsArray: false, IsList: false })
        {
            sb.Append("Iterable<");
        }

        AppendType(sb, enumeratedType);

        if (t is { IsEnumerated: true, IsArray: false, IsList: false })
        {
            sb.Append('>');
        }
        else if (t.IsList || t.IsArray)
        {
            sb.Append("[]");
        }

        return true;
    }

    private bool TryAppendTupleType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        if (!t.IsEnumerated || t.GetTupleTypes() is not { } tupleTypes)
        {
            return false;
        }

        // A tuple of int and string gives "[number, string]": each element is followed by ", " and
        // the last two characters are then trimmed, which relies on at least one element.
        sb.Append('[');
        foreach (var tupleType in tupleTypes)
        {
            AppendType(sb, tupleType);
            sb.Append(", ");
        }

        sb.RemoveLast(2);
        sb.Append("]");
        return true;
    }

    private bool TryAppendDictionaryType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        // Only when both key and value types are in the primitive mapping;
        // IReadOnlyDictionary<string, int> becomes "{ [key in string]: number }", and any other
        // dictionary falls through to the later strategies.
        if (t.ClrType == null
            || !t.ClrType.TryGetGenericImplementedInterface(typeof(IReadOnlyDictionary<,>), out var dictionaryType)
            || dictionaryType.GetGenericArguments() is not { Length: 2 } genericArguments
            || genericArguments[0] is not { } keyType
            || genericArguments[1] is not { } valueType
            || !ClrTypeScriptTypeMapping.TryGetValue(keyType, out var keyScriptType)
            || !ClrTypeScriptTypeMapping.TryGetValue(valueType, out var valueScriptType))
        {
            return false;
        }

        sb.Append("{ [key in ").Append(keyScriptType).Append("]: ").Append(valueScriptType).Append(" }");
        return true;
    }

    private bool TryAppendFunctionType(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        // Any type that exposes an Invoke method, as delegates do, becomes an arrow type;
        // Func<int, string> becomes "(arg: number) => string".
        if (t.GetMethod(DelegateInvokeMethodName) is not { } invokeMethod)
        {
            return false;
        }

        sb.Append('(');
        AppendParameters(sb, invokeMethod);
        sb.Append(") => ");
        AppendType(sb, invokeMethod.GetReturnType());

        return true;
    }

    private void AppendInterface(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t, bool named = true)
    {
        // The flag is saved and cleared so members render as interface members, then restored at
        // the end so an anonymous type nested in a namespace-level property does not change how
        // the remaining namespace members are written.
        var inNamespace = _inNamespace;
        _inNamespace = false;

        if (named)
        {
            // Named interfaces start on a fresh line after the previous output; anonymous ones sit
            // inline where the type is referenced.
            sb.AppendLine();
        }

        AppendTypeJsDoc(sb, t);

        if (named)
        {
            // Present for every queued type, because TryAppendNamedType stores the name when it
            // queues the type.
            var name = _builtTypeNamesByFullName[t.FullName];
            sb.Append("interface ").Append(name).Append(' ');
        }

        sb.AppendLine("{")
            .Indent();

        AppendProperties(sb, t);
        AppendMethods(sb, t);

        // No newline follows the closing brace, because an anonymous body is followed directly by
        // the member's ";" and the next named interface begins with its own line break.
        sb.Dedent()
            .Append("}");

        _inNamespace = inNamespace;
    }

    private void AppendProperties(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        foreach (var property in t.GetProperties())
        {
            AppendProperty(sb, property);
        }
    }

    private void AppendProperty(Common.Utils.IndentionStringBuilder sb, IPropertyDescriptor p)
    {
        AppendPropertyJsDoc(sb, p);

        // A read-only int property Count becomes "declare const Count: number;" at namespace level
        // and "readonly Count: number;" inside an interface.
        if (_inNamespace)
        {
            sb.Append("declare ");
            sb.Append(p.CanWrite ? "let " : "const ");
        }
        else if (!p.CanWrite)
        {
            sb.Append("readonly ");
        }

        sb.Append(p.Name);
        // Nullable properties are marked optional rather than given a union with null.
        if (p.Nullability == System.Reflection.NullabilityState.Nullable)
        {
            sb.Append('?');
        }

        sb.Append(": ");
        AppendType(sb, p.GetPropertyType());
        sb.AppendLine(";");
    }

    private void AppendMethods(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        foreach (var method in t.GetMethods())
        {
            AppendMethod(sb, method);
        }
    }

    private void AppendMethod(Common.Utils.IndentionStringBuilder sb, IMethodDescriptor method)
    {
        AppendMethodJsDoc(sb, method);

        // Inside an interface the same output is a method signature.
        if (_inNamespace)
        {
            sb.Append("export declare function ");
        }

        sb.Append(method.Name).Append('(');

        AppendParameters(sb, method);

        sb.Append("): ");
        AppendType(sb, method.GetReturnType());
        sb.AppendLine(";");
    }

    private void AppendParameters(Common.Utils.IndentionStringBuilder sb, IMethodDescriptor method)
    {
        var first = true;
        foreach (var parameter in method.GetParameters())
        {
            if (first)
            {
                first = false;
            }
            else
            {
                sb.Append(", ");
            }

            AppendParameter(sb, parameter);
        }
    }

    private void AppendParameter(Common.Utils.IndentionStringBuilder sb, IParameterDescriptor param)
    {
        sb.Append(param.Name);
        // Nullable parameters become optional parameters.
        if (param.Nullability == System.Reflection.NullabilityState.Nullable)
        {
            sb.Append('?');
        }

        sb.Append(": ");
        AppendType(sb, param.GetParameterType());
    }

    private void AppendTypeJsDoc(Common.Utils.IndentionStringBuilder sb, ITypeDescriptor t)
    {
        if (t.GetDocumentation() is not { } doc)
        {
            return;
        }

        sb.AppendLine("/**")
            .Append(" * ")
            .AppendLine(doc)
            .AppendLine(" */");
    }

    private void AppendMethodJsDoc(Common.Utils.IndentionStringBuilder sb, IMethodDescriptor method)
    {
        if (method.GetDocumentation() is not { } doc)
        {
            return;
        }

        sb.AppendLine("/**")
            .Append(" * ")
            .AppendLine(doc);

        // Parameter tags are written only when the method itself has documentation, because of the
        // early return above.
        AppendParametersJsDoc(sb, method);

        if (method.GetReturnDocumentation() is { } retDoc)
        {
            sb.Append(" * @returns ").AppendLine(retDoc);
        }

        sb.AppendLine(" */");
    }

    private void AppendParametersJsDoc(Common.Utils.IndentionStringBuilder sb, IMethodDescriptor method)
    {
        foreach (var param in method.GetParameters())
        {
            // Every parameter gets an @param line, with bare names where it has no documentation.
            sb.Append(" * @param ").Append(param.Name);
            if (param.GetDocumentation() is { } doc)
            {
                sb.Append(' ').AppendLine(doc);
            }
            else
            {
                sb.AppendLine();
            }
        }
    }

    private void AppendPropertyJsDoc(Common.Utils.IndentionStringBuilder sb, IPropertyDescriptor property)
    {
        if (property.GetDocumentation() is not { } doc)
        {
            return;
        }

        sb.AppendLine("/**")
            .Append(" * ")
            .AppendLine(doc)
            .AppendLine(" */");
    }
}
