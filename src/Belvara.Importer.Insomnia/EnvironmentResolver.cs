/*
 * Converts Insomnia environments into project environments, merging each child over the
 * workspace's base environment when one exists. Results are produced lazily, with a fresh id for
 * each item on every enumeration.
 */
using System.Text.Json;
using Belvara.Common;
using Belvara.Common.Utils;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Models;
using Belvara.Importer.Insomnia.Models;

namespace Belvara.Importer.Insomnia;

internal class EnvironmentResolver
{
    private readonly IPathProvider _pathProvider;

    public EnvironmentResolver(IPathProvider pathProvider)
    {
        _pathProvider = pathProvider;
    }

    public IEnumerable<Data.Models.Environment> ResolveEnvironments(string workspaceId, List<Models.Environment> environments)
    {
        // The base is the first environment parented directly by the workspace. If it is found,
        // only its children are yielded, each merged over it; without a base, every environment is
        // yielded unmerged.
        var baseEnv = environments.Find(env => env.ParentId == workspaceId);

        var envs = environments.Where(env => env.ParentId == baseEnv?.Id || baseEnv is null);

        foreach (var env in envs)
        {
            yield return new Data.Models.Environment
            {
                Id = Guid.NewGuid(),
                Name = _pathProvider.ReplaceInvalidFileNameCharacters(env.Name, '_'),
                Color = string.IsNullOrEmpty(env.Color) ? GetRandomColor() : env.Color,
                GlobalContent = baseEnv is null ? env.Data : JsonMerger.Merge(baseEnv.Data, env.Data),
                UserContent = JsonUtil.EmptyObjectElement
            };
        }
    }

    /// <summary>
    /// Next(0x1000000) gives 0 to 0xFFFFFF, so 255 formats as "#0000FF".
    /// </summary>
    private static string GetRandomColor() => $"#{Random.Shared.Next(0x1000000):X6}";
}
