/*
 * Builds an autocomplete catalogue from the Scriban objects the template service exposes, keyed by
 * full access path, and uses it to answer signature help, inlay hints and hover queries on freshly
 * parsed template code. The catalogue is built in the constructor and rebuilt when the templating
 * events report a context change that is not the initial load, after which SuggestionEvents
 * subscribers are notified. Each query parses the code, finds the relevant syntax node, and looks
 * up its call target or member text in the dictionary; a miss yields null or nothing.
 * SuggestionBuilder turns each member into a Suggestion with documentation, deprecation, details,
 * hover lines and signatures.
 */
using System.Reflection;
using Belvara.Common.Extensions;
using Belvara.Common.XmlDocs;
using Belvara.Core.Extensions;
using Belvara.Core.Markdown;
using Belvara.Core.Models;
using Belvara.Core.Models.Templating;
using Belvara.Core.Resources;
using Belvara.Core.Templating;
using Scriban;
using Scriban.Functions;
using Scriban.Parsing;
using Scriban.Runtime;
using Scriban.Syntax;

namespace Belvara.Core.Suggestions;

public sealed class ScribanSuggestionService : ISuggestionProvider, IDisposable
{
    /// <summary>
    /// Seeded into the processed-name set at the start of each build, so any member whose full
    /// access path equals one of these names is skipped.
    /// </summary>
    private static readonly IReadOnlySet<string> IgnoredMemberNames = new HashSet<string>
    {
        "empty",
        "blank",
    };

    private readonly ScribanTemplateService _templateService;
    private readonly ScribanTemplateParser _templateParser;
    private readonly TemplatingEvents _templatingEvents;
    private readonly SuggestionEvents _suggestionEvents;

    /// <summary>
    /// Replaced together with Suggestions on each rebuild. ToDictionary throws on a repeated
    /// FullName, so the processed-name set in BuildSuggestions must keep full names unique.
    /// </summary>
    private IReadOnlyDictionary<string, Suggestion> _suggestionsByFullName;

    public ScribanSuggestionService(
        ScribanTemplateService templateService,
        ScribanTemplateParser templateParser,
        TemplatingEvents templatingEvents,
        SuggestionEvents suggestionEvents)
    {
        this._templateService = templateService;
        this._templatingEvents = templatingEvents;
        this._suggestionEvents = suggestionEvents;
        this._templateParser = templateParser;

        // Dispose removes this handler, so the shared events object stops referencing this
        // service.
        this._templatingEvents.TemplateContextChanged += this.TemplateContextChanged;

        // Built eagerly so that queries work before any context change arrives.
        this.Suggestions = this.BuildSuggestions();
        this._suggestionsByFullName = this.Suggestions.ToDictionary(x => x.FullName);
    }

    public IReadOnlyCollection<Suggestion> Suggestions { get; private set; }

    public void Dispose()
    {
        this._templatingEvents.TemplateContextChanged -= this.TemplateContextChanged;
    }

    /// <summary>
    /// Finds the function call enclosing the caret and returns its signature, documentation,
    /// parameters and the index of the argument being typed. When the caret lies past every node,
    /// the last node is used and the index points one past the existing arguments, at a new
    /// argument. Returns null if parsing fails, no call encloses the caret, the call target is not
    /// in the catalogue, or the matched suggestion has no Method.
    /// </summary>
    public SignatureInfo GetSignatureInfo(string code, SourcePosition position)
    {
        var ast = this._templateParser.ParseToAst(code);
        if (ast == null)
        {
            return null;
        }

        var isAfterAst = false;

        var closestNode = ast.FindMostSpecific(position);
        if (closestNode == null)
        {
            isAfterAst = true;
            closestNode = ast.FindLast();
        }

        var closestFunction = closestNode.FindSelfOrParents<ScriptFunctionCall>().FirstOrDefault();
        if (closestFunction == null)
        {
            return null;
        }

        // The call target's text must equal a suggestion's FullName exactly.
        if (!this._suggestionsByFullName.TryGetValue(closestFunction.Target.ToString(), out var suggestion))
        {
            return null;
        }

        if (suggestion.Method == null)
        {
            return null;
        }

        // Example: in f(a, b) with the caret on b, closestNode is b and the index is 1. If the
        // closest node is not itself one of the call's arguments, such as a node nested inside an
        // argument, IndexOf returns -1 and the index falls back to Arguments.Count.
        var currentArgumentIndex = !isAfterAst
            ? closestNode is ScriptExpression argument && closestFunction.Arguments.IndexOf(argument) is >= 0 and var index ? index : closestFunction.Arguments.Count
            : closestFunction.Arguments.Count;

        // In a pipe the piped value fills the first parameter, so that parameter is dropped from
        // both the parameter list and the signature text.
        var isPipedCall = closestFunction.Parent is ScriptPipeCall;
        var signatureParameters = !isPipedCall
            ? suggestion.Parameters
            : suggestion.Parameters?.Skip(1).ToList();

        var signature = SuggestionBuilder.BuildFunctionSignature(suggestion.Name, suggestion.Method, isPipedCall);

        return new SignatureInfo(
            signature,
            suggestion.Documentation,
            signatureParameters ?? Array.Empty<SuggestionFunctionParameter>(),
            currentArgumentIndex
        );
    }

    /// <summary>
    /// Yields one hint per argument of each recognised function call, labelled with the parameter
    /// name at the same position and placed at the argument's start. Arguments beyond the declared
    /// parameters get no hint, and a parse failure yields nothing. As an iterator, it parses only
    /// once enumeration begins.
    /// </summary>
    public IEnumerable<CodeInlayHint> ListInlayHints(string code)
    {
        var ast = this._templateParser.ParseToAst(code);
        if (ast == null)
        {
            yield break;
        }

        foreach (var functionCall in ast.FindAll<ScriptFunctionCall>())
        {
            if (!this._suggestionsByFullName.TryGetValue(functionCall.Target.ToString(), out var suggestion))
            {
                continue;
            }

            // Only function suggestions set Parameters, so value and object members are skipped
            // here.
            if (suggestion.Parameters == null)
            {
                continue;
            }

            var index = 0;
            foreach (var argument in functionCall.Arguments)
            {
                // ElementAtOrDefault returns null past the last parameter, which ends hints for
                // this call.
                var parameter = suggestion.Parameters.ElementAtOrDefault(index);
                if (parameter == null)
                {
                    break;
                }

                yield return new CodeInlayHint($"{parameter.Name}:", argument.Span.Start.ToPosition());
                index++;
            }
        }
    }

    /// <summary>
    /// Locates the most specific node at the caret, maps it to a member access, call target or
    /// global variable, and looks that text up in the catalogue. The returned range covers the
    /// whole matched expression, not just the token under the caret.
    /// </summary>
    public CodeHoverInfo GetHoverInfo(string code, SourcePosition position)
    {
        var ast = this._templateParser.ParseToAstAndFindMostSpecific(code, position);
        if (ast == null)
        {
            return null;
        }

        var statementInfo = GetScriptHoverInfoStatement(ast);
        if (statementInfo == null)
        {
            return null;
        }

        var (expression, span) = statementInfo.Value;
        if (!this._suggestionsByFullName.TryGetValue(expression, out var suggestion))
        {
            return null;
        }

        return new CodeHoverInfo(suggestion, span.ToRange());
    }

    /// <summary>
    /// Checks in a fixed order: an enclosing member expression wins first, so hovering the object
    /// part of a.b resolves to the full a.b text. A function call contributes only its target text
    /// but the span of the whole call. A global variable comes last. Returns null if none encloses
    /// the node.
    /// </summary>
    private static (string hoverableContent, SourceSpan span)? GetScriptHoverInfoStatement(ScriptNode node)
    {
        var memberExpression = node.FindSelfOrParents<ScriptMemberExpression>().FirstOrDefault();
        if (memberExpression != null)
        {
            return (memberExpression.ToString(), memberExpression.Span);
        }

        var functionCall = node.FindSelfOrParents<ScriptFunctionCall>().FirstOrDefault();
        if (functionCall != null)
        {
            return (functionCall.Target.ToString(), functionCall.Span);
        }

        var variable = node.FindSelfOrParents<ScriptVariableGlobal>().FirstOrDefault();
        if (variable != null)
        {
            return (variable.ToString(), variable.Span);
        }

        return null;
    }

    private void TemplateContextChanged(object sender, TemplatingEventArgs e)
    {
        // Initial-load notifications are ignored; only later context changes trigger a rebuild and
        // a SuggestionsChanged event.
        if (e.IsInitialLoad)
        {
            return;
        }

        this.UpdateSuggestions();
    }

    /// <summary>
    /// The collection and the dictionary are replaced with new instances, not mutated, and the
    /// event fires only after both have been swapped.
    /// </summary>
    private void UpdateSuggestions()
    {
        this.Suggestions = this.BuildSuggestions();
        this._suggestionsByFullName = this.Suggestions.ToDictionary(x => x.FullName);

        this._suggestionEvents.OnSuggestionsChanged(this.Suggestions);
    }

    private List<Suggestion> BuildSuggestions()
    {
        // Shared across every root object in one build, so the first object to claim a full name
        // keeps it and later ones are skipped.
        var processedMemberNames = new HashSet<string>();
        processedMemberNames.AddRange(IgnoredMemberNames);

        // The final sort by FullName makes the output order independent of the reversal.
        return this._templateService.BuildScribanObjects(includeScribanBuiltIn: true)
            .Reverse() // Reverse to make sure user functions take precedence over built-in functions
            .SelectMany(x => this.BuildSuggestions(x, new Stack<string>(), processedMemberNames))
            .OrderBy(x => x.FullName)
            .ToList();
    }

    /// <summary>
    /// Walks one script object depth-first, yielding a suggestion per member and recursing into
    /// child objects, with parentNames acting as the path stack. Objects marked Hidden are skipped
    /// together with all their members.
    /// </summary>
    private IEnumerable<Suggestion> BuildSuggestions(IScriptObject parent, Stack<string> parentNames,
        ISet<string> processedMemberNames)
    {
        if (parent is IBelvaraScribanObject { Hidden: true })
        {
            yield break;
        }

        // Computed once per object from the current stack, then combined with each member name to
        // form full names.
        var parentName = ScribanObjectBuilder.ObjectAccessPath(parentNames);
        foreach (var memberName in parent.GetMembers())
        {
            var fullName = ScribanObjectBuilder.ObjectAccessPath(parentName, memberName);
            // Add returns false for a name already seen, whether it is ignored, came from an
            // earlier root object, or appeared elsewhere in this walk. Such members are skipped
            // before their value is read.
            if (!processedMemberNames.Add(fullName))
            {
                continue;
            }

            // A member listed by GetMembers but not retrievable still gets a value suggestion with
            // no value.
            if (!parent.TryGetValue(memberName, out var obj))
            {
                // This is for virtual members.
                // See: https://github.com/scriban/scriban/blob/587c06c447bb2947eb4e41db3f02e1e1f0cd5912/src/Scriban/Functions/EnumerableFunctions.cs#L23-L26
                yield return SuggestionBuilder.ForValue(memberName, parentName, parent, null);

                continue;
            }

            // Check order matters: functions first, then nested objects, then include, then plain
            // values, and finally null values.
            if (obj is DynamicCustomFunction dynamicFunction)
            {
                yield return SuggestionBuilder.ForFunction(memberName, parentName, parent, dynamicFunction.Method);

                continue;
            }

            if (obj is IScriptObject childObj)
            {
                yield return SuggestionBuilder.ForObject(memberName, parentName, parent, childObj);

                // Pushed before and popped after the recursion so that sibling members see their
                // own parent path. The pop runs because BuildSuggestions enumerates the whole
                // sequence with ToList.
                parentNames.Push(memberName);
                foreach (var builtSuggestion in this.BuildSuggestions(childObj, parentNames, processedMemberNames))
                {
                    yield return builtSuggestion;
                }

                parentNames.Pop();
                continue;
            }

            // The include function is never offered as a suggestion.
            if (obj is IncludeFunction)
            {
                continue;
            }

            if (obj is not null)
            {
                // If the object is not null, we should consider it a value and not a virtual member.
                yield return SuggestionBuilder.ForValue(memberName, parentName, parent, obj);
                continue;
            }

            // This is for virtual members.
            // See: https://github.com/scriban/scriban/blob/587c06c447bb2947eb4e41db3f02e1e1f0cd5912/src/Scriban/Functions/EnumerableFunctions.cs#L23-L26
            yield return SuggestionBuilder.ForValue(memberName, parentName, parent, null);
        }
    }
}

/// <summary>
/// Turns a script member into a Suggestion, deriving documentation, deprecation, a one-line details
/// string and a set of hover lines. BuildFunctionSignature is also called by GetSignatureInfo.
/// </summary>
internal static class SuggestionBuilder
{
    internal static Suggestion ForValue(string memberName, string parentName, IScriptObject parent, object obj)
    {
        var parentInfo = parent as IBelvaraScribanObject;
        var memberInfo = obj as IBelvaraScribanObject;

        // The member's own documentation is used first. If the member is not a Belvara object, or
        // returns null, the parent's documentation for this member name is used instead.
        var documentation = (obj is IBelvaraScribanObject o
                                ? o.BuildDocumentation(parentName, memberName)
                                : null)
                            ?? parentInfo?.BuildDocumentation(parentName, memberName);

        // A member counts as deprecated when it or its parent is flagged.
        var deprecated = (memberInfo?.Deprecated == true) || parentInfo?.Deprecated == true;

        return new Suggestion
        {
            Name = memberName,
            ParentName = parentName,
            FullName = ScribanObjectBuilder.ObjectAccessPath(parentName, memberName),
            Type = SuggestionType.Value,
            Deprecated = deprecated,
            Documentation = documentation,
            Details = BuildDetails(parent, parentName, value: obj),
            HoverInfos = BuildHoverInfos(parent, null, deprecated, documentation, value: obj).ToHashSet(),
        };
    }

    /// <summary>
    /// Same as ForValue, except the type is Object, details use the child object's own details, and
    /// no value literal is shown.
    /// </summary>
    internal static Suggestion ForObject(string memberName, string parentName, IScriptObject parent,
        IScriptObject obj)
    {
        var parentInfo = parent as IBelvaraScribanObject;
        var memberInfo = obj as IBelvaraScribanObject;

        var documentation = (obj is IBelvaraScribanObject o
                                ? o.BuildDocumentation(parentName, memberName)
                                : null)
                            ?? parentInfo?.BuildDocumentation(parentName, memberName);

        var deprecated = (memberInfo?.Deprecated == true) || parentInfo?.Deprecated == true;

        return new Suggestion
        {
            Name = memberName,
            ParentName = parentName,
            FullName = ScribanObjectBuilder.ObjectAccessPath(parentName, memberName),
            Type = SuggestionType.Object,
            Deprecated = deprecated,
            Documentation = documentation,
            Details = BuildDetails(parent, parentName, current: obj),
            HoverInfos = BuildHoverInfos(parent, obj, false, documentation).ToHashSet(),
        };
    }

    internal static Suggestion ForFunction(string memberName, string parentName, IScriptObject parent,
        MethodInfo method)
    {
        var parentInfo = parent as IBelvaraScribanObject;
        // A function counts as deprecated when its method carries ObsoleteAttribute or its parent
        // is flagged. The attribute's message goes before the XML summary, separated by a blank
        // line. Missing parts are dropped, so with neither present the joined text is empty and
        // Documentation becomes null.
        var obsoleteAttribute = method.GetCustomAttribute<ObsoleteAttribute>();

        var xmlDocs = XmlDocsStore.GetXmlDocSummary(method) ??
                      parentInfo?.BuildDocumentation(parentName, memberName);
        var obsoleteMessage = obsoleteAttribute?.Message;
        var allDocs = string.Join(Environment.NewLine + Environment.NewLine, new[] { obsoleteMessage, xmlDocs }.Where(x => x != null));

        // TemplateContext and SourceSpan parameters are filtered out here, and again in the
        // signature, so template authors see only the arguments they actually write.
        var parameters = method.GetParameters()
            .Where(IsNotScribanSystemParameter)
            .Select(p => new SuggestionFunctionParameter
            {
                Name = p.Name ?? string.Empty,
                TypeFriendlyName = p.ParameterType.FriendlyName(),
                Signature = BuildFunctionSignatureParameter(p),
                IsOptional = p.IsOptional,
                Documentation = XmlDocsStore.GetXmlDoc(p),
            })
            .ToList();

        var deprecated = obsoleteAttribute != null || parentInfo?.Deprecated == true;

        var signature = BuildFunctionSignature(memberName, method);

        return new Suggestion
        {
            Name = memberName,
            ParentName = parentName,
            FullName = ScribanObjectBuilder.ObjectAccessPath(parentName, memberName),
            Type = SuggestionType.Function,
            Details = signature,
            Documentation = string.IsNullOrWhiteSpace(allDocs) ? null : allDocs,
            Deprecated = deprecated,
            Parameters = parameters,
            Method = method,
            HoverInfos = BuildHoverInfos(parent, null, deprecated, allDocs, functionSignature: signature).ToHashSet(),
        };
    }

    /// <summary>
    /// Produces the form name(p1: T1, p2: T2 = default): R. skipFirstParam drops the first
    /// parameter that remains after system parameters are filtered, as piped calls need.
    /// </summary>
    internal static string BuildFunctionSignature(string fnName, MethodInfo method, bool skipFirstParam = false)
    {
        var parameters = string.Join(", ",
            method.GetParameters()
                .Where(IsNotScribanSystemParameter)
                .Skip(skipFirstParam ? 1 : 0)
                .Select(BuildFunctionSignatureParameter));

        return $"{fnName}({parameters}): {method.ReturnType.FriendlyName()}";
    }

    private static string BuildDetails(IScriptObject parent, string parentName, IScriptObject current = null,
        object value = null)
    {
        // Joins the non-null parts with spaces: the value's type name, the child object's details,
        // the parent's details unless they equal the child's, and the value as a quoted literal. A
        // parent without details is shown by its non-blank path in parentheses, for example
        // "(date)" for parent path date.
        var parentDetails = GetDetails(parent);
        var currentDetails = GetDetails(current);

        parentDetails ??= !string.IsNullOrWhiteSpace(parentName)
            ? $"({parentName})"
            : null;

        var details = new[]
        {
            value?.GetType().FriendlyName(),
            currentDetails,
            parentDetails == currentDetails ? null : parentDetails,
            value == null ? null : BuildScribanLiteral(value, wrapString: true),
        }.Where(x => x != null);

        return string.Join(" ", details);
    }

    private static string GetDetails(IScriptObject obj)
    {
        return obj switch
        {
            IBelvaraScribanObject info => info.Details,
            BuiltinFunctions => Strings.Suggestions_Details_Sources_Scriban,
            _ => null
        };
    }

    /// <summary>
    /// Hover lines come in a fixed order: deprecated marker, parent details, child details,
    /// documentation, function signature in code style, then the value as type and literal.
    /// </summary>
    private static IEnumerable<string> BuildHoverInfos(IScriptObject parent, IScriptObject current, bool deprecated,
        string docs, string functionSignature = null, object value = null)
    {
        if (deprecated)
        {
            yield return Md.Bold(Md.Italic(Strings.Suggestions_Deprecated));
        }

        var parentDetails = GetDetails(parent);
        if (parentDetails != null)
        {
            yield return parentDetails;
        }

        var currentDetails = GetDetails(current);
        if (currentDetails != null)
        {
            yield return currentDetails;
        }

        if (!string.IsNullOrWhiteSpace(docs))
        {
            yield return docs;
        }

        if (functionSignature != null)
        {
            yield return Md.Code(functionSignature);
        }

        if (value != null)
        {
            yield return Md.Code(value.GetType().FriendlyName()) + ": " + Md.Code(BuildScribanLiteral(value));
        }
    }

    private static bool IsNotScribanSystemParameter(ParameterInfo p)
    {
        return p.ParameterType != typeof(TemplateContext) &&
               p.ParameterType != typeof(SourceSpan);
    }

    private static string BuildFunctionSignatureParameter(ParameterInfo p)
    {
        // A '?' marks optional parameters whose default is null, while a non-null default is shown
        // as " = literal" instead. For example, an optional string defaulting to "x" renders as
        // "name: T = 'x'", and one defaulting to null renders as "name?: T".
        var optionalMarker = p.IsOptional && p.RawDefaultValue == null ? "?" : string.Empty;
        var defaultValue = p is { HasDefaultValue: true, RawDefaultValue: not null }
            ? $" = {BuildScribanLiteral(p.DefaultValue, wrapString: true)}"
            : string.Empty;

        return $"{p.Name}{optionalMarker}: {p.ParameterType.FriendlyName()}{defaultValue}";
    }

    /// <summary>
    /// Renders a value in Scriban literal style: strings optionally in single quotes, lowercase
    /// booleans, null as null, enum values quoted by name, and anything else through ToString.
    /// </summary>
    private static string BuildScribanLiteral(object obj, bool wrapString = false)
    {
        return obj switch
        {
            string str when wrapString => "'" + str + "'",
            string str => str,
            true => "true",
            false => "false",
            null => "null",
            _ when obj.GetType().IsEnum => $"'{obj}'",
            _ => obj.ToString() ?? "null",
        };
    }
}

/// <summary>
/// Lets other components react whenever the catalogue is rebuilt; UpdateSuggestions raises it with
/// the new collection.
/// </summary>
public class SuggestionEvents
{
    public event EventHandler<DataEventArgs<IReadOnlyCollection<Suggestion>>> SuggestionsChanged;

    internal void OnSuggestionsChanged(IReadOnlyCollection<Suggestion> suggestions)
    {
        var args = new DataEventArgs<IReadOnlyCollection<Suggestion>>(suggestions, false);
        // The null-conditional call makes raising with no subscribers a no-op.
        this.SuggestionsChanged?.Invoke(this, args);
    }
}
