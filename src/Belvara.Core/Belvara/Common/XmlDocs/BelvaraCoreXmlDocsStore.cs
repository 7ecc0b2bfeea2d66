/*
 * Registers help text for the scripting API's types, properties and methods into the shared
 * XmlDocsStore. The ModuleInitializer attribute makes the runtime call Register once, before other
 * code in this module runs, so the entries are present before any of its types are used. Every
 * entry is keyed by plain strings: full type names, member names and parameter type names. Nothing
 * ties them to the scripting classes at compile time, so renaming a type, member or parameter
 * leaves its entry under the old key.
 */
using System;
using System.Runtime.CompilerServices;
using Belvara.Common.XmlDocs;

namespace Belvara.Common.XmlDocs;

public static class BelvaraCoreXmlDocsStore
{
    /// <summary>
    /// A module initializer must be static, parameterless, return void and be accessible from the
    /// module, which this public static method satisfies.
    /// </summary>
    [ModuleInitializer]
    public static void Register()
    {
        // Type entries take the full type name and a summary.
        XmlDocsStore.AddType(
            "Belvara.Core.Scripting.EnvironmentContainerScriptApi",
            "APIs related to the Belvara environment.");

        XmlDocsStore.AddType(
            "Belvara.Core.Scripting.EnvironmentScriptApi",
            "APIs to access the environment.");

        XmlDocsStore.AddType(
            "Belvara.Core.Scripting.OperationScriptApi",
            "Belvara scripting API.");

        XmlDocsStore.AddType(
            "Belvara.Core.Scripting.UserVariablesScriptApi",
            "The storage to set and retrieve custom variables, which are accessible in other operations and via templating.");

        // Property keys are the full type name followed by the member name as scripts see it, here
        // in lowercase.
        XmlDocsStore.AddProperty(
            "Belvara.Core.Scripting.EnvironmentContainerScriptApi.active",
            "Access to the active Belvara environment.");

        XmlDocsStore.AddProperty(
            "Belvara.Core.Scripting.EnvironmentScriptApi.name",
            "Gets the name of the environment.");

        XmlDocsStore.AddProperty(
            "Belvara.Core.Scripting.EnvironmentScriptApi.id",
            "Gets the unique id of the environment.");

        XmlDocsStore.AddProperty(
            "Belvara.Core.Scripting.EnvironmentScriptApi.content",
            "Gets the content JSON of the environment.");

        XmlDocsStore.AddProperty(
            "Belvara.Core.Scripting.OperationScriptApi.variables",
            "Gets the storage to set and retrieve custom variables, which are accessible in other operations and via templating.");

        XmlDocsStore.AddProperty(
            "Belvara.Core.Scripting.OperationScriptApi.environment",
            "Gets APIs related to the Belvara environment.");

        // A method is identified by its type, its script-visible name and its parameter type names
        // in order. The docs hold a summary, a returns text and descriptions keyed by parameter
        // name. Test has no documented return value, so its returns text is null.
        XmlDocsStore.AddMethod(
            new XmlDocsMethodDescriptor(
                "Belvara.Core.Scripting.OperationScriptApi",
                "test",
                new[] { "System.String", "System.Object" }),
            new MethodXmlDocs(
                "Runs a test.",
                null,
                new System.Collections.Generic.Dictionary<string, string>
                {
                    ["name"] = "A descriptive name of the test.",
                    ["callback"] = "The test code."
                }));

        XmlDocsStore.AddMethod(
            new XmlDocsMethodDescriptor(
                "Belvara.Core.Scripting.OperationScriptApi",
                "trace",
                new[] { "System.String" }),
            new MethodXmlDocs(
                "Adds a trace message to the belvara operation trace log.",
                null,
                new System.Collections.Generic.Dictionary<string, string>
                {
                    ["message"] = "The message to log."
                }));

        // The single parameter is an Int32 count of milliseconds.
        XmlDocsStore.AddMethod(
            new XmlDocsMethodDescriptor(
                "Belvara.Core.Scripting.OperationScriptApi",
                "sleep",
                new[] { "System.Int32" }),
            new MethodXmlDocs(
                "Sleeps for an certain length of time.",
                null,
                new System.Collections.Generic.Dictionary<string, string>
                {
                    ["millisecondsTimeout"] = "Milliseconds to sleep."
                }));

        XmlDocsStore.AddMethod(
            new XmlDocsMethodDescriptor(
                "Belvara.Core.Scripting.UserVariablesScriptApi",
                "set",
                new[] { "System.String", "System.Object" }),
            new MethodXmlDocs(
                "Sets a variable.",
                null,
                new System.Collections.Generic.Dictionary<string, string>
                {
                    ["key"] = "The key of the variable.",
                    ["value"] = "The value of the variable."
                }));

        // Get and has are the only methods here that register a returns text alongside the
        // summary.
        XmlDocsStore.AddMethod(
            new XmlDocsMethodDescriptor(
                "Belvara.Core.Scripting.UserVariablesScriptApi",
                "get",
                new[] { "System.String" }),
            new MethodXmlDocs(
                "Gets the value of a variable.",
                "The value of the variable or null if the variable does not exist.",
                new System.Collections.Generic.Dictionary<string, string>
                {
                    ["key"] = "The key of the variable."
                }));

        XmlDocsStore.AddMethod(
            new XmlDocsMethodDescriptor(
                "Belvara.Core.Scripting.UserVariablesScriptApi",
                "has",
                new[] { "System.String" }),
            new MethodXmlDocs(
                "Checks whether the specified variable exists.",
                "True when the variable exists, otherwise false.",
                new System.Collections.Generic.Dictionary<string, string>
                {
                    ["key"] = "The key of the variable."
                }));

        // Keys passes null rather than an empty array for both its parameter types and its
        // parameter descriptions.
        XmlDocsStore.AddMethod(
            new XmlDocsMethodDescriptor(
                "Belvara.Core.Scripting.UserVariablesScriptApi",
                "keys",
                null),
            new MethodXmlDocs(
                "Returns the keys of all stored variables.",
                "The keys of all stored variables.",
                null));

        // Delete is registered with one string key parameter and no returns text, like set and
        // trace.
        XmlDocsStore.AddMethod(
            new XmlDocsMethodDescriptor(
                "Belvara.Core.Scripting.UserVariablesScriptApi",
                "delete",
                new[] { "System.String" }),
            new MethodXmlDocs(
                "Deletes the specified variable.",
                null,
                new System.Collections.Generic.Dictionary<string, string>
                {
                    ["key"] = "The key of the variable."
                }));
    }
}
