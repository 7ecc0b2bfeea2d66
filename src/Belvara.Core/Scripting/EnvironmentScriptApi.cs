/*
 * Exposes the project's active environment to scripts. The container creates an environment object
 * only if an active environment is set when the container is constructed. That object offers the
 * environment's name, id and content, where content is parsed from the merged JSON on first read
 * and then cached.
 */
using Belvara.Common.XmlDocs;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Api.Typings;
using Belvara.Core.Invoker;
using Belvara.Core.Projects;
using DataModels = Belvara.Data.Models;

namespace Belvara.Core.Scripting;

[BuildXmlDocs]
public class EnvironmentContainerScriptApi
{
    public EnvironmentContainerScriptApi(ProjectAccessor projectAccessor, OperationScriptRunner scriptRunner)
    {
        // Without an active environment, active stays null, which matches the nullable attribute
        // on the property reporting nullable in exactly that case.
        if (projectAccessor.IsActiveEnvironmentSet)
        {
            active = new EnvironmentScriptApi(projectAccessor.ActiveEnvironment, scriptRunner);
        }
    }

    [HasActiveEnvironmentScriptNullable]
    public EnvironmentScriptApi? active { get; }
}

[BuildXmlDocs]
public class EnvironmentScriptApi
{
    private readonly DataModels.Environment _environment;
    private readonly ScriptRunner _scriptRunner;

    /// <summary>
    /// Null until content is first read, then holds the parsed script object.
    /// </summary>
    private object? _environmentContent;

    public EnvironmentScriptApi(DataModels.Environment environment, ScriptRunner scriptRunner)
    {
        _environment = environment;
        _scriptRunner = scriptRunner;
    }

    public string name => _environment.Name;

    public string id => _environment.Id.ToString();

    /// <summary>
    /// The ??= parses only on first access, so later reads return the same script object even if
    /// the environment's merged content changes afterwards.
    /// </summary>
    [ActiveEnvironmentScriptType]
    public object content => _environmentContent ??= _scriptRunner.ParseJsonToScriptItem(_environment.MergedContent);
}
