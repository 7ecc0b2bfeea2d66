namespace Belvara.Grpc.Core.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Belvara.Grpc.Core.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Exceptions_GrpcMethodNotFound {
            get {
                return ResourceManager.GetString("Exceptions.GrpcMethodNotFound", resourceCulture);
            }
        }
        
        internal static string Exceptions_GrpcServerReflectionImportFailed {
            get {
                return ResourceManager.GetString("Exceptions.GrpcServerReflectionImportFailed", resourceCulture);
            }
        }
        
        internal static string Exceptions_InvalidBinaryMetadataValue {
            get {
                return ResourceManager.GetString("Exceptions.InvalidBinaryMetadataValue", resourceCulture);
            }
        }
        
        internal static string Exceptions_InvalidEndpoint {
            get {
                return ResourceManager.GetString("Exceptions.InvalidEndpoint", resourceCulture);
            }
        }
        
        internal static string Exceptions_InvalidJsonRequest {
            get {
                return ResourceManager.GetString("Exceptions.InvalidJsonRequest", resourceCulture);
            }
        }
        
        internal static string Exceptions_InvalidProtoRequest {
            get {
                return ResourceManager.GetString("Exceptions.InvalidProtoRequest", resourceCulture);
            }
        }
        
        internal static string Exceptions_InvalidRequestTemplate {
            get {
                return ResourceManager.GetString("Exceptions.InvalidRequestTemplate", resourceCulture);
            }
        }
        
        internal static string Exceptions_MissingImportStreamId {
            get {
                return ResourceManager.GetString("Exceptions.MissingImportStreamId", resourceCulture);
            }
        }
        
        internal static string Exceptions_ProtoDependencyNotFound {
            get {
                return ResourceManager.GetString("Exceptions.ProtoDependencyNotFound", resourceCulture);
            }
        }
        
        internal static string Exceptions_ProtoFileDescriptorSetImport {
            get {
                return ResourceManager.GetString("Exceptions.ProtoFileDescriptorSetImport", resourceCulture);
            }
        }
        
        internal static string Exceptions_SystemCredentialsNotSupported {
            get {
                return ResourceManager.GetString("Exceptions.SystemCredentialsNotSupported", resourceCulture);
            }
        }
        
        internal static string Exceptions_TextImportMalformedUrl {
            get {
                return ResourceManager.GetString("Exceptions.TextImportMalformedUrl", resourceCulture);
            }
        }
        
        internal static string Exceptions_TextImportUnsupportedFormat {
            get {
                return ResourceManager.GetString("Exceptions.TextImportUnsupportedFormat", resourceCulture);
            }
        }
        
        internal static string Exceptions_TimeoutTooBig {
            get {
                return ResourceManager.GetString("Exceptions.TimeoutTooBig", resourceCulture);
            }
        }
        
        internal static string GrpcServerReflection_ErrorResponse {
            get {
                return ResourceManager.GetString("GrpcServerReflection.ErrorResponse", resourceCulture);
            }
        }
        
        internal static string GrpcServerReflection_NoResponseReceived {
            get {
                return ResourceManager.GetString("GrpcServerReflection.NoResponseReceived", resourceCulture);
            }
        }
        
        internal static string GrpcServerReflection_UnknownError {
            get {
                return ResourceManager.GetString("GrpcServerReflection.UnknownError", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_Any_Description {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.Any.Description", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_Any_Title {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.Any.Title", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_Duration_Description {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.Duration.Description", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_Duration_Title {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.Duration.Title", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_FieldMask_Description {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.FieldMask.Description", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_FieldMask_Title {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.FieldMask.Title", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_Struct_Description {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.Struct.Description", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_Struct_Title {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.Struct.Title", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_TimeStamp_Description {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.TimeStamp.Description", resourceCulture);
            }
        }
        
        internal static string JsonSchema_WellKnownTypes_TimeStamp_Title {
            get {
                return ResourceManager.GetString("JsonSchema.WellKnownTypes.TimeStamp.Title", resourceCulture);
            }
        }
        
        internal static string ProtoJsonSerialization_UnknownAnyTypeComment {
            get {
                return ResourceManager.GetString("ProtoJsonSerialization.UnknownAnyTypeComment", resourceCulture);
            }
        }
        
        internal static string Timing_Connection {
            get {
                return ResourceManager.GetString("Timing.Connection", resourceCulture);
            }
        }
        
        internal static string Timing_DnsResolution {
            get {
                return ResourceManager.GetString("Timing.DnsResolution", resourceCulture);
            }
        }
        
        internal static string Timing_Handshake {
            get {
                return ResourceManager.GetString("Timing.Handshake", resourceCulture);
            }
        }
        
        internal static string Timing_MessageReceived {
            get {
                return ResourceManager.GetString("Timing.MessageReceived", resourceCulture);
            }
        }
        
        internal static string Timing_MessageSent {
            get {
                return ResourceManager.GetString("Timing.MessageSent", resourceCulture);
            }
        }
        
        internal static string Timing_RequestHeader {
            get {
                return ResourceManager.GetString("Timing.RequestHeader", resourceCulture);
            }
        }
        
        internal static string Timing_ResponseHeader {
            get {
                return ResourceManager.GetString("Timing.ResponseHeader", resourceCulture);
            }
        }
    }
}
