/*
 * Keeps per-directory settings in JSON files named "directory.krpref", one collection per
 * directory, each holding entries keyed by an optional environment id. Loading scans the project's
 * directory tree, turns each entry's raw option values into the types the type provider names,
 * sorts the entries, and returns the collections shortest path first. Every write goes through one
 * private store method, which deletes the file when the collection is empty and otherwise sorts
 * and saves it. The bulk removal methods load all collections, apply a change, save only those
 * that changed and yield their directory names; because they are async iterators, nothing runs
 * until the caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Models;
using Belvara.Common.Utils;
using Belvara.Common.Extensions;
using Belvara.Data.Utils;

namespace Belvara.Data
{
    public class DirectorySettingsStorage
    {
        public DirectorySettingsStorage(IFileService fileService, IDirectorySettingsTypeProvider typeProvider)
        {
            _fileService = fileService;
            _typeProvider = typeProvider;
        }

        /// <summary>
        /// RemoveAll returns the number removed, so a collection counts as changed, and is
        /// rewritten, only when it held at least one entry for this environment.
        /// </summary>
        public IAsyncEnumerable<string> RemoveDirectorySettingsForEnvironment(Project project, Guid envId) =>
            ModifyAllDirectorySettingsCollections(project, collection =>
                collection.Settings.RemoveAll(x => x.EnvironmentId == envId) > 0);

        public IAsyncEnumerable<string> RemoveAuthFromAllDirectorySettings(Project project, Guid authId) =>
            ModifyAllDirectorySettingsCollectionEntries(project, entry =>
            {
                // Entries referring to another auth report no change.
                if (entry.AuthId != authId) return false;

                // The entry itself is kept and only its auth reference is cleared; returning true
                // marks the owning collection for saving.
                entry.AuthId = null;
                return true;
            });

        public IAsyncEnumerable<string> RemoveCertificateFromAllDirectorySettings(Project project, Guid certId) =>
            ModifyAllDirectorySettingsCollectionEntries(project, entry =>
            {
                if (entry.ClientCertificateId != certId) return false;

                entry.ClientCertificateId = null;
                return true;
            });

        /// <summary>
        /// Upsert by environment: any existing entry with the same EnvironmentId, including the one
        /// with no environment when that id is null, is removed first. The new entry is added only
        /// if it is not empty, so storing an empty entry works as a delete, and if that empties the
        /// collection the file is deleted.
        /// </summary>
        public async Task StoreDirectorySettings(string directory, DirectorySettingsEntry settingsEntry)
        {
            var settingsCollection = await GetDirectorySettingsCollection(directory);

            _ = settingsCollection.Settings.RemoveAll(x => x.EnvironmentId == settingsEntry.EnvironmentId);

            if (!settingsEntry.IsEmpty())
            {
                settingsCollection.Settings.Add(settingsEntry);
            }

            await StoreDirectorySettings(settingsCollection);
        }

        public async Task<DirectorySettingsCollection> GetDirectorySettingsCollection(string directory)
        {
            var path = Path.Combine(directory, "directory.krpref");

            // A missing file yields a new empty collection that already carries its path, so a
            // later store knows where to write it.
            if (_fileService.Exists(path)) return await _fileService.ReadJson<DirectorySettingsCollection>(path);

            return new DirectorySettingsCollection { Path = path };
        }

        public async Task<List<DirectorySettingsCollection>> LoadDirectorySettingsCollection(
            Project project,
            string directory)
        {
            var directorySettings = new List<DirectorySettingsCollection>();

            // With a null directory, every settings file under the project is read. Otherwise a
            // file is kept only when its folder path is an ordinal string prefix of directory,
            // which covers the directory itself and its ancestors.
            await foreach (var settings in _fileService.ReadAllJsonByFileName<DirectorySettingsCollection>(
                               project.GetDirectoryName(),
                               "directory.krpref",
                               x =>
                                   directory == null ||
                                   directory.StartsWith(Path.GetDirectoryName(x) ?? string.Empty, StringComparison.Ordinal),
                               SearchOption.AllDirectories))
            {
                // After JSON deserialization the option values are still JsonElements. Each one is
                // rebuilt as the type the provider returns for its key.
                foreach (var entry in settings.Settings.Where(entry => entry.Options != null))
                    entry.Options = entry.Options!.ToDictionary(
                        x => x.Key,
                        x => (object)JsonUtil.Deserialize((JsonElement)x.Value, _typeProvider.GetDirectorySettingsType(x.Key))!);

                SortSettings(settings);
                directorySettings.Add(settings);
            }

            // Shorter paths come first, so "/p/directory.krpref" precedes "/p/a/directory.krpref",
            // and parent directories are listed before their children.
            return directorySettings.OrderBy(x => x.Path.Length).ToList();
        }

        private Task StoreDirectorySettings(DirectorySettingsCollection settingsCollection)
        {
            // An empty collection removes its file instead of writing an empty one.
            if (settingsCollection.IsEmpty())
            {
                _fileService.DeleteFileIfExists(settingsCollection.Path);

                return Task.CompletedTask;
            }

            SortSettings(settingsCollection);

            return _fileService.StoreAsJson(settingsCollection);
        }

        /// <summary>
        /// OrderByDescending on a bool puts true first, so the entry without an environment comes
        /// first, followed by the others in ascending id order. For example, ids {B, null, A}
        /// become {null, A, B}.
        /// </summary>
        private void SortSettings(DirectorySettingsCollection settingsCollection) =>
            settingsCollection.Settings = settingsCollection.Settings
                .OrderByDescending(x => !x.EnvironmentId.HasValue)
                .ThenBy(x => x.EnvironmentId)
                .ToList();

        /// <summary>
        /// The modifier is passed to Count, which does not stop early, so it runs on every entry
        /// and changes all that match. The collection counts as changed if any call returned true.
        /// </summary>
        private IAsyncEnumerable<string> ModifyAllDirectorySettingsCollectionEntries(
            Project project,
            Func<DirectorySettingsEntry, bool> settingsCollectionEntryModifier) =>
            ModifyAllDirectorySettingsCollections(project, collection =>
                collection.Settings.Count(settingsCollectionEntryModifier) > 0);

        private async IAsyncEnumerable<string> ModifyAllDirectorySettingsCollections(
            Project project,
            Func<DirectorySettingsCollection, bool> settingsCollectionModifier)
        {
            var directorySettings = await LoadDirectorySettingsCollection(project, null);

            foreach (var settingsCollection in directorySettings)
            {
                // Unchanged collections are neither saved nor yielded.
                if (!settingsCollectionModifier(settingsCollection)) continue;

                await StoreDirectorySettings(settingsCollection);
                yield return settingsCollection.GetDirectoryName();
            }
        }

        private readonly IFileService _fileService;
        private readonly IDirectorySettingsTypeProvider _typeProvider;
    }
}
