/*
 * Keeps the active project's in-memory environment list and its active environment in step with
 * the environment files on disk. Public methods handle edits made in the app: they write through
 * EnvironmentStorage, re-sort, and raise events flagged as internal. The IFileWatcher callbacks
 * react to files created, changed, moved or deleted outside the app and raise the same events
 * flagged as external. Adds, saves, reloads and moves replace the list with a new one sorted by
 * name, so callers should read GetEnvironments again instead of keeping the old list. When the
 * active environment goes away, or the first one arrives, the active id is stored and an event is
 * raised.
 */
using Belvara.Core.DirectorySettings;
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;
using Belvara.Data;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using EnvironmentFile = Belvara.Data.Models.Environment;

namespace Belvara.Core.Environments
{
    public class EnvironmentService : IFileWatcher
    {
        readonly ProjectAccessor _projectAccessor;
        readonly EnvironmentStorage _environmentStorage;
        readonly ProcessEnvironmentAccessor _processEnvironmentAccessor;
        readonly ActiveEnvironmentStorage _activeEnvironmentStorage;
        readonly EnvironmentEvents _environmentEvents;
        readonly DirectorySettingsService _directorySettingsService;
        readonly IFileService _fileService;

        public EnvironmentService(
            ProjectAccessor projectAccessor,
            EnvironmentStorage environmentStorage,
            ActiveEnvironmentStorage activeEnvironmentStorage,
            EnvironmentEvents environmentEvents,
            DirectorySettingsService directorySettingsService,
            IFileService fileService,
            ProcessEnvironmentAccessor processEnvironmentAccessor)
        {
            _projectAccessor = projectAccessor;
            _environmentStorage = environmentStorage;
            _activeEnvironmentStorage = activeEnvironmentStorage;
            _environmentEvents = environmentEvents;
            _directorySettingsService = directorySettingsService;
            _fileService = fileService;
            _processEnvironmentAccessor = processEnvironmentAccessor;
        }

        /// <summary>
        /// Represents the current environment variables provided to the application.
        /// </summary>
        /// <remarks>
        /// This property outputs an immutable object containing all environment variables set in the current
        /// environment. Currently, it is used exclusively to expose these variables within script logic.
        /// </remarks>
        public JsonElement ProcessEnvironment => _processEnvironmentAccessor.Values;

        /// <summary>
        /// Loads and sorts the project's environments, then loads the stored active one. If none is
        /// active, the first environment by name becomes active without raising an event.
        /// </summary>
        public async Task LoadEnvironments(Project proj)
        {
            proj.Environments = await _environmentStorage.LoadEnvironments(proj);
            SortEnvironments(proj);

            await _activeEnvironmentStorage.LoadActiveEnvironment(proj);

            // No active environment? Set to first environment
            if (proj.ActiveEnvironment == null && proj.Environments.Count > 0)
            {
                // Sorting has already run, so this is the first name in order; for example, "dev"
                // is chosen before "prod".
                await SetActiveEnvironment(proj, proj.Environments[0].Id, fireEvent: false);
            }
        }

        /// <summary>
        /// Single throws when no environment has the id, and also when more than one does.
        /// </summary>
        public EnvironmentFile GetEnvironment(Guid id)
            => _projectAccessor.ActiveProject.Environments.Single(x => x.Id == id);

        public List<EnvironmentFile> GetEnvironments()
            => _projectAccessor.ActiveProject.Environments;

        public EnvironmentFile? GetActiveEnvironment()
            => _projectAccessor.ActiveProject.ActiveEnvironment;

        /// <summary>
        /// An exact, case-sensitive match wins, and only if none exists is a case-insensitive match
        /// tried, taking the first in sorted order. For example, with "Dev" and "dev" present,
        /// "dev" picks "dev", while "DEV" picks whichever of the two sorts first. Because this
        /// method is not async, a missing name throws EnvironmentNotFoundException at call time
        /// rather than through the returned task.
        /// </summary>
        public Task SetActiveEnvironment(string name)
        {
            var environments = GetEnvironments();

            var env = environments.Find(x => string.Equals(x.Name, name, StringComparison.Ordinal))
                ?? environments.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

            return env == null
                ? throw new EnvironmentNotFoundException(name)
                : SetActiveEnvironment(env.Id);
        }

        /// <summary>
        /// This overload always raises ActiveEnvironmentChanged after the id is stored; a null id
        /// is passed through to storage.
        /// </summary>
        public Task SetActiveEnvironment(Guid? id)
            => SetActiveEnvironment(_projectAccessor.ActiveProject, id, true);

        public async Task<EnvironmentFile> AddEnvironment(EnvironmentFile environment)
        {
            var project = _projectAccessor.ActiveProject;

            // The file name comes straight from the environment name; for example, "staging"
            // becomes "staging.krenv" in the project directory.
            var fileName = environment.Name + ".krenv";

            var filePath = project.ToAbsPath(fileName);
            // The check runs before anything changes, so a name clash leaves both the list and the
            // disk untouched.
            if (_fileService.Exists(filePath))
            {
                throw new FileAlreadyExistsException(filePath);
            }

            project.Environments.Add(environment);
            // A null old path marks this as a brand-new file.
            await _environmentStorage.StoreEnvironment(environment, null, project);
            SortEnvironments(project);

            _environmentEvents.OnEnvironmentsChanged(project.Environments, external: false);
            // A count of one means the list was empty before, so the new environment also becomes
            // active and both events fire.
            if (project.Environments.Count == 1)
            {
                await _activeEnvironmentStorage.StoreActiveEnvironmentId(environment.Id, project);
                _environmentEvents.OnActiveEnvironmentChanged(environment);
            }

            return environment;
        }

        public async Task<EnvironmentFile> SaveEnvironment(EnvironmentFile environment)
        {
            var project = _projectAccessor.ActiveProject;

            // The lookup is by id, and the incoming fields are copied onto the tracked instance
            // below, so existing references to that instance stay valid.
            var existingEnvironment = project.Environments.Single(e => e.Id == environment.Id);
            // This is captured before the name is overwritten, so storage learns where the file
            // was before this save.
            var oldPath = existingEnvironment.Path;

            var name = existingEnvironment.Name;

            var fileName = environment.Name + ".krenv";
            var filePath = project.ToAbsPath(fileName);
            // The clash check is skipped when the name is unchanged or differs only in letter
            // case, for example "dev" to "Dev", so the environment's own file never counts as a
            // conflict.
            if (!name.Equals(environment.Name, StringComparison.OrdinalIgnoreCase) && _fileService.Exists(filePath))
            {
                throw new FileAlreadyExistsException(filePath);
            }

            existingEnvironment.Name = environment.Name;
            existingEnvironment.Color = environment.Color;
            existingEnvironment.GlobalContent = environment.GlobalContent;
            existingEnvironment.UserContent = environment.UserContent;
            await _environmentStorage.StoreEnvironment(existingEnvironment, oldPath, project);

            // A rename can change the order, so the list is re-sorted before listeners are told.
            SortEnvironments(project);
            _environmentEvents.OnEnvironmentsChanged(project.Environments, external: false);

            return existingEnvironment;
        }

        public async Task RemoveEnvironment(Guid id)
        {
            var project = _projectAccessor.ActiveProject;

            var existingEnvironment = project.Environments.Single(e => e.Id == id);
            // The file is deleted first; in-memory removal and events follow only if the delete
            // did not throw.
            await _environmentStorage.DeleteEnvironment(existingEnvironment, project);
            await RemoveEnvironment(existingEnvironment, externalEventSource: false);
        }

        public async Task FileCreated(string path)
        {
            var project = _projectAccessor.ActiveProject;

            // Only files directly in the project directory count, so a file in a subfolder is
            // ignored. The comparison is ordinal, so paths that differ only in case do not match.
            if (project.GetDirectoryName().Equals(Path.GetDirectoryName(path), StringComparison.Ordinal))
            {
                EnvironmentFile environment;
                try
                {
                    environment = await _environmentStorage.LoadEnvironment(project, path);
                }
                catch (FileNotFoundException)
                {
                    // ignore, when file is no longer available
                    return;
                }

                if (project.Environments.Any(e => e.Id == environment.Id))
                {
                    // environment file got saved by Belvara
                    return;
                }

                project.Environments.Add(environment);
                SortEnvironments(project);
                _environmentEvents.OnEnvironmentsChanged(project.Environments, external: true);
                if (project.Environments.Count == 1)
                {
                    // if there is no environment available, set this environment as active
                    await _activeEnvironmentStorage.StoreActiveEnvironmentId(environment.Id, project);
                    _environmentEvents.OnActiveEnvironmentChanged(environment);
                }
            }
        }

        public async Task FileChanged(string path)
        {
            var project = _projectAccessor.ActiveProject;

            var existingEnv = project.Environments.FirstOrDefaultByPath(path);
            if (existingEnv is null)
            {
                // An untracked file is handled like a new one, with its directory and id checks.
                await FileCreated(path);
                return;
            }

            EnvironmentFile environment;
            try
            {
                environment = await _environmentStorage.LoadEnvironment(project, path);
            }
            catch (FileNotFoundException)
            {
                // ignore, when file is no longer available
                return;
            }

            // The reloaded instance is appended and the old one dropped, and the sort that follows
            // puts it back in name order.
            project.Environments.Add(environment);
            project.Environments.Remove(existingEnv);

            SortEnvironments(project);
            _environmentEvents.OnEnvironmentsChanged(project.Environments, external: true);

            // The reloaded instance replaces the active one when it has the same id.
            if (project.ActiveEnvironment?.Id == existingEnv.Id)
            {
                // if this is the active environment, change path pointer to new environment
                project.ActiveEnvironment = environment;
                _environmentEvents.OnActiveEnvironmentChanged(project.ActiveEnvironment);
            }
        }

        public Task FileMoved(string oldPath, string newPath)
        {
            var project = _projectAccessor.ActiveProject;

            // Paths that belong to no loaded environment are ignored.
            var environment = project.Environments.FirstOrDefaultByPath(oldPath);
            if (environment is null)
            {
                return Task.CompletedTask;
            }

            // Only the stored path changes; the file's content is not reloaded.
            environment.SetPath(newPath);

            SortEnvironments(project);
            _environmentEvents.OnEnvironmentsChanged(project.Environments, external: true);
            return Task.CompletedTask;
        }

        public async Task FileDeleted(string path)
        {
            var project = _projectAccessor.ActiveProject;

            var environment = project.Environments.FirstOrDefaultByPath(path);
            if (environment is null)
            {
                return;
            }

            // The file is already gone, so storage is not asked to delete it; only in-memory state
            // and per-environment settings are cleared.
            await RemoveEnvironment(environment, externalEventSource: true);
        }

        /// <summary>
        /// Builds a new list ordered by Name with the default string comparer. OrderBy is stable,
        /// so equal names keep their previous order.
        /// </summary>
        void SortEnvironments(Project proj)
        {
            proj.Environments = [.. proj.Environments.OrderBy(x => x.Name)];
        }

        /// <summary>
        /// Used for both in-app and external removals; externalEventSource is passed to both the
        /// list event and the settings cleanup.
        /// </summary>
        async Task RemoveEnvironment(EnvironmentFile environment, bool externalEventSource)
        {
            var project = _projectAccessor.ActiveProject;
            project.Environments.Remove(environment);

            if (project.ActiveEnvironment?.Id == environment.Id)
            {
                // The next active environment is the first remaining one by name, or null once the
                // list is empty. For example, removing the active "dev" from "dev", "prod" and
                // "test" makes "prod" active.
                var newActiveId = project.Environments.Count > 0 ? project.Environments[0].Id : (Guid?)null;
                await _activeEnvironmentStorage.StoreActiveEnvironmentId(newActiveId, project);
                // The event reports project.ActiveEnvironment as it stands after the store call.
                _environmentEvents.OnActiveEnvironmentChanged(project.ActiveEnvironment);
            }

            _environmentEvents.OnEnvironmentsChanged(_projectAccessor.ActiveProject.Environments, externalEventSource);
            // Settings keyed to the removed environment's id are deleted last, after listeners
            // have seen the new list.
            await _directorySettingsService.DeleteSettingsForEnvironment(environment.Id, externalEventSource);
        }

        async Task SetActiveEnvironment(Project project, Guid? id, bool fireEvent)
        {
            // The id is stored first; passing fireEvent as false lets LoadEnvironments choose a
            // default without raising an event.
            await _activeEnvironmentStorage.StoreActiveEnvironmentId(id, project);
            if (fireEvent)
            {
                _environmentEvents.OnActiveEnvironmentChanged(project.ActiveEnvironment);
            }
        }
    }
}
