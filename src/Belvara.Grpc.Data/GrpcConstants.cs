/*
 * Shared names for the gRPC invoker and its importers, plus the separator between parts of a fully
 * qualified method name.
 */
namespace Belvara.Grpc.Data;

public static class GrpcConstants
{
    public const string InvokerName = "grpc";

    public const string GrpcServerReflectionImporterName = "GrpcServerReflection";
    public const string GrpcProtoFileImporterName = "ProtoFile";
    public const string GrpcProtoFileDescriptorSetImporterName = "ProtoFileDescriptorSet";
    public const string CurlGrpcWebTextImporterName = "CurlGrpcWeb";
    public const string GrpCurlTextImporterName = "GrpCurl";

    /// <summary>
    /// Splits a method FQN into its parts on this character.
    /// </summary>
    public const char MethodFqnPartsSeparator = '.';
}
