/*
 * Registers the descriptions of the REST scripting types, properties and methods into the shared
 * XmlDocsStore, so documentation text can be found by name. Because Register is a module
 * initializer, the runtime calls it once when this assembly is loaded, before any other code in it
 * runs, and no caller has to invoke it. Types and properties are keyed by their full dotted name.
 * Methods are keyed by a descriptor of declaring type, method name and parameter type names.
 */
using Belvara.Common.XmlDocs;

namespace Belvara.Common.XmlDocs
{
    public static class BelvaraRestCoreXmlDocsStore
    {
        /// <summary>
        /// The attribute requires a static, parameterless, void method that is accessible from the
        /// module, which Register satisfies.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        public static void Register()
        {
            XmlDocsStore.AddType("Belvara.Rest.Core.Scripting.Models.RestScriptCallCompletedContext", "Callback context of REST completed call callback.");
            XmlDocsStore.AddType("Belvara.Rest.Core.Scripting.Models.RestScriptResponse", "Response of a REST call.");
            XmlDocsStore.AddType("Belvara.Rest.Core.Scripting.Models.RestScriptStatus", "Status of a REST call.");
            XmlDocsStore.AddType("Belvara.Rest.Core.Scripting.Models.RestScriptStreamEventReceivedContext", "Callback context of server sent event received context.");
            XmlDocsStore.AddType("Belvara.Rest.Core.Scripting.RestOperationScriptApi", "Belvara scripting API to access REST related features.");
            // Property keys append the member name in the exact lowercase-first spelling used
            // here, such as durationMillis, so a lookup must use that same spelling to find the
            // text.
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptCallCompletedContext.durationMillis", "Duration of the call in milliseconds.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptCallCompletedContext.status", "The status of the call.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptCallCompletedContext.response", "The response.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptCallCompletedContext.headers", "The received REST headers.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptCallCompletedContext.trailers", "The received REST trailers.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptResponse.size", "The size in bytes.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptResponse.contentType", "The content type.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptResponse.content", "The parsed and deserialized content, if available.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptResponse.rawContentText", "The string representation of the content.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptResponse.rawContentBytes", "The byte representation of the content.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptStatus.code", "The status code.");
            // This is descriptive text only: nothing here computes isSuccess or checks the 200-299
            // range.
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptStatus.isSuccess", "True if the status code was in the range 200-299.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptStatus.reasonPhrase", "The optional reason phrase.");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptStreamEventReceivedContext.id", "The id of the event (if a server sent event and the id field is set).");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptStreamEventReceivedContext.event", "The event of the event (if a server sent event and the event field is set).");
            XmlDocsStore.AddProperty("Belvara.Rest.Core.Scripting.Models.RestScriptStreamEventReceivedContext.data", "The data of the event.");
            // The descriptor matches a single parameter of type System.Object, and the dictionary
            // maps the parameter name callback to its description.
            XmlDocsStore.AddMethod(new XmlDocsMethodDescriptor("Belvara.Rest.Core.Scripting.RestOperationScriptApi","onCallCompleted",["System.Object"]),new MethodXmlDocs("Hook which is called when a REST call completes.",null,new Dictionary<string, string> { { "callback", "The callback to be invoked." } }));
            // Null is passed where the previous registration passes a parameter dictionary, so no
            // parameter description is stored for this hook.
            XmlDocsStore.AddMethod(new XmlDocsMethodDescriptor("Belvara.Rest.Core.Scripting.RestOperationScriptApi", "onStreamEventReceived", ["System.Object"]), new MethodXmlDocs("Hook which is called when a streamed event is received.", null, null));
        }
    }
}
