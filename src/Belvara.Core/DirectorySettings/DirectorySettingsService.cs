using Belvara.Core.Api.DirectorySettings;
using Belvara.Core.Projects;
using Belvara.Data;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Infra;
using Belvara.Infra.Adapters;

namespace Belvara.Core.DirectorySettings
{
    /// <summary>
    /// Resolves the settings of a directory from its own and its parents' "directory.krpref" files:
    /// parents first, and within a directory the default entry before the entry of the environment,
    /// so the later, more specific entry wins.
    /// </summary>
    public class DirectorySettingsService : IFileWatcher
    {
        private readonly DirectorySettingsStorage _storage;
        private readonly ProjectAccessor _projectAccessor;
        private readonly AdapterProvider<string, IDirectorySettingsProviderAdapter> _providers;
        private readonly DirectorySettingsEvents _events;
        private readonly IMemoryCache<string, DirectorySettingsEntry> _cache;

        public DirectorySettingsService(
            DirectorySettingsStorage storage,
            ProjectAccessor projectAccessor,
            AdapterProvider<string, IDirectorySettingsProviderAdapter> providers,
            DirectorySettingsEvents events,
            IMemoryCache<string, DirectorySettingsEntry> cache)
        {
            _storage = storage;
            _projectAccessor = projectAccessor;
            _providers = providers;
            _events = events;
            _cache = cache;
        }

        /// <summary>
        /// Fills auth and client certificate from the directories unless the operation sets or resets
        /// them itself, and applies the merged options of its invoker.
        /// </summary>
        public async Task ApplySettings(IOperationWithDetail operation)
        {
            var settings = await ResolveSettings(operation.GetDirectoryName());

            // An id already on the operation wins over the directories, and a reset keeps it
            // empty.
            if (!operation.ResetAuth && operation.AuthId == null)
            {
                operation.AuthId = settings.AuthId;
            }

            if (!operation.ResetClientCertificate && operation.ClientCertificateId == null)
            {
                operation.ClientCertificateId = settings.ClientCertificateId;
            }

            // With no options for this invoker, or no adapter registered under its name, nothing
            // is applied.
            if (settings.Options?.TryGetValue(operation.InvokerName, out var options) == true)
            {
                _providers.GetAdapter(operation.InvokerName)?.ApplyDirectorySettings(operation, options);
            }
        }

        /// <summary>
        /// The settings that apply in the directory for the active environment.
        /// </summary>
        public Task<DirectorySettingsEntry> ResolveSettings(string directory)
        {
            directory = ToAbsDirectory(directory);
            // This is null when no environment is active, and then only default entries apply.
            var envId = _projectAccessor.ActiveProject.ActiveEnvironment?.Id;

            // The key combines environment and absolute directory, for example "|/p/api" with no
            // active environment, so switching environment never reuses another's result.
            return _cache.GetOrCreateAsync($"{envId}|{directory}", _ => Resolve(directory, envId, includeDirectory: true));
        }

        /// <summary>
        /// What the parents of the directory pass on to it, without its own settings.
        /// </summary>
        public Task<DirectorySettingsEntry> ResolveInheritedSettings(string directory, Guid? envId)
        {
            // This is not cached, so each call reloads from storage.
            return Resolve(ToAbsDirectory(directory), envId, includeDirectory: false);
        }

        /// <summary>
        /// The directory's own entry for the environment, or a new empty one.
        /// </summary>
        public async Task<DirectorySettingsEntry> GetSettings(string directory, Guid? envId = null)
        {
            var collection = await _storage.GetDirectorySettingsCollection(ToAbsDirectory(directory));
            // Only an exact environment match counts, and the default entry is not used as a
            // fallback here.
            return collection.Settings.Find(x => x.EnvironmentId == envId) ?? new DirectorySettingsEntry { EnvironmentId = envId };
        }

        public async Task SaveSettings(string directory, DirectorySettingsEntry entry)
        {
            directory = ToAbsDirectory(directory);
            await _storage.StoreDirectorySettings(directory, entry);
            // Storing comes first so that listeners and the next resolve see the saved entry.
            OnChanged(directory, external: false);
        }

        public Task RemoveAuthFromAllSettings(Guid authId)
            => OnChanged(_storage.RemoveAuthFromAllDirectorySettings(_projectAccessor.ActiveProject, authId), external: false);

        public Task RemoveCertificateFromAllSettings(Guid certificateId)
            => OnChanged(_storage.RemoveCertificateFromAllDirectorySettings(_projectAccessor.ActiveProject, certificateId), external: false);

        public Task DeleteSettingsForEnvironment(Guid envId, bool external)
            => OnChanged(_storage.RemoveDirectorySettingsForEnvironment(_projectAccessor.ActiveProject, envId), external);

        public Task FileCreated(string path) => OnFileChanged(path);

        public Task FileChanged(string path) => OnFileChanged(path);

        /// <summary>
        /// A moved file changes the settings of both its old and its new directory.
        /// </summary>
        public async Task FileMoved(string oldPath, string newPath)
        {
            await OnFileChanged(oldPath);
            await OnFileChanged(newPath);
        }

        public Task FileDeleted(string path) => OnFileChanged(path);

        private async Task<DirectorySettingsEntry> Resolve(string directory, Guid? envId, bool includeDirectory)
        {
            var collections = await _storage.LoadDirectorySettingsCollection(_projectAccessor.ActiveProject, directory);
            // The loop keeps the last value it sees, so the order of the collections and of the
            // entries within them decides which one wins.
            var entries = collections
                .Where(c => IsParentOrSelf(c.GetDirectoryName(), directory, includeDirectory))
                .SelectMany(c => c.Settings)
                .Where(x => x.EnvironmentId == null || x.EnvironmentId == envId);

            var result = new DirectorySettingsEntry { EnvironmentId = envId };
            var options = new Dictionary<string, List<object>>();
            foreach (var entry in entries)
            {
                // An entry with neither a reset nor an id leaves the inherited value, and a reset
                // clears it. For example, a parent with auth A and a child with ResetAuth yield no
                // auth.
                if (entry.ResetAuth || entry.AuthId != null)
                {
                    result.AuthId = entry.AuthId;
                    result.ResetAuth = entry.ResetAuth;
                }

                if (entry.ResetClientCertificate || entry.ClientCertificateId != null)
                {
                    result.ClientCertificateId = entry.ClientCertificateId;
                    result.ResetClientCertificate = entry.ResetClientCertificate;
                }

                // Option values from every level are collected in order and handed to the
                // invoker's adapter to merge.
                foreach (var (invokerName, value) in entry.Options ?? [])
                {
                    options.TryAdd(invokerName, []);
                    options[invokerName].Add(value);
                }
            }

            // Invokers without an adapter, or whose merge returns null, are dropped from the
            // result.
            result.Options = options
                .Select(x => (x.Key, Value: _providers.GetAdapter(x.Key)?.Merge(x.Value)))
                .Where(x => x.Value != null)
                .ToDictionary(x => x.Key, x => x.Value!);
            return result;
        }

        private static bool IsParentOrSelf(string settingsDirectory, string directory, bool includeDirectory)
        {
            // Appending a separator keeps /a/bc from counting as a child of /a/b. The ordinal
            // comparison is case-sensitive.
            return directory == settingsDirectory
                ? includeDirectory
                : directory.StartsWith(settingsDirectory + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }

        private string ToAbsDirectory(string directory)
            => Path.TrimEndingDirectorySeparator(_projectAccessor.ActiveProject.ToAbsPath(directory));

        private Task OnFileChanged(string path)
        {
            // This completes at once, because clearing the cache and raising the event run
            // synchronously.
            OnChanged(Path.GetDirectoryName(path)!, external: true);
            return Task.CompletedTask;
        }

        private async Task OnChanged(IAsyncEnumerable<string> changedDirectories, bool external)
        {
            await foreach (var directory in changedDirectories)
            {
                // Each changed directory clears the cache and raises its own event.
                OnChanged(directory, external);
            }
        }

        /// <summary>
        /// A change in one directory also changes what its subdirectories inherit, so the whole cache
        /// is dropped.
        /// </summary>
        private void OnChanged(string directory, bool external)
        {
            _cache.Clear();
            _events.OnDirectorySettingsChanged(directory, external);
        }
    }
}
