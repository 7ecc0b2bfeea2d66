extern alias ProtobufNet;
using Google.Protobuf.Reflection;
using Belvara.Common.Cryptography;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Projects;
using Belvara.Data.Api.Extensions;
using Belvara.Grpc.Data;
using Belvara.Grpc.Data.Models.Importer;
using ParsedFileDescriptorSet = ProtobufNet::Google.Protobuf.Reflection.FileDescriptorSet;

namespace Belvara.Grpc.Core.Importer.ProtoFile;

/// <summary>
/// Parses .proto files with protobuf-net's managed parser. Paths are relative to the project or
/// absolute; a file is named by its path below the first import path that holds it, else by its
/// file name with its own folder as an extra import path, as protoc does.
/// </summary>
public class ProtoFileImporter(
    ProtoRegistryAccessor protoRegistryAccessor,
    ICacheService cacheService,
    IProjectAccessor projectAccessor)
    : BaseGrpcImporter<ProtoFileImporterOptions>(protoRegistryAccessor, cacheService)
{
    public override string Name => GrpcConstants.GrpcProtoFileImporterName;

    /// <summary>
    /// Local files are parsed again on each import, so nothing is cached.
    /// </summary>
    public override string? CacheType => null;

    protected override string ComputeCacheKey(Guid importStreamId, ProtoFileImporterOptions options)
    {
        using var hashBuilder = new HashBuilder();
        hashBuilder.Append(importStreamId);
        hashBuilder.Append(string.Join('\n', options.Files));
        hashBuilder.Append(string.Join('\n', options.ImportPaths));
        return hashBuilder.BuildAndReset();
    }

    protected override Task<FileDescriptorSet> ImportFileDescriptors(ProtoFileImporterOptions options)
    {
        var importPaths = options.ImportPaths.Select(ToAbsPath).ToList();
        var parsedSet = new ParsedFileDescriptorSet();
        importPaths.ForEach(parsedSet.AddImportPath);

        foreach (var file in options.Files.Select(ToAbsPath))
        {
            var importPath = importPaths.FirstOrDefault(p => file.StartsWith(p + Path.DirectorySeparatorChar, StringComparison.Ordinal));
            if (importPath == null)
            {
                importPath = Path.GetDirectoryName(file)!;
                parsedSet.AddImportPath(importPath);
            }

            // Proto file names always use forward slashes, like the names in import statements.
            if (!parsedSet.Add(Path.GetRelativePath(importPath, file).Replace(Path.DirectorySeparatorChar, '/'), true))
            {
                throw new FileNotFoundException("Proto file not found", file);
            }
        }

        parsedSet.Process();
        var errors = parsedSet.GetErrors().Where(e => e.IsError).ToList();
        if (errors.Count > 0)
        {
            throw new InvalidOperationException(string.Join(Environment.NewLine, errors));
        }

        // The set goes through its wire form into Google.Protobuf's types; imported files are kept
        // too, so the set is complete.
        using var stream = new MemoryStream();
        parsedSet.Serialize(ParsedFileDescriptorSet.Serializer, stream, true);
        return Task.FromResult(FileDescriptorSet.Parser.ParseFrom(stream.ToArray()));
    }

    private string ToAbsPath(string path) =>
        Path.TrimEndingDirectorySeparator(projectAccessor.ActiveProject.ToAbsPath(path));
}
