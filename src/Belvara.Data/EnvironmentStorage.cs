/*
 * Splits each environment into shared global content, kept in "<name>.krenv" JSON files at the top
 * of the project directory, and per-user content, kept in the database's UserEnvironments rows
 * keyed by project and environment id. Each load pairs a file with its user row, substitutes an
 * empty JSON object when there is none, and computes MergedContent from the global content, the
 * user content and the process environment values. Storing recomputes the merge, saves the user
 * row, deletes the file at the old path after a rename, and then writes the file. The purge
 * methods clear user and active environment rows for every project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Belvara.Common;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;
using Belvara.Common.Utils;
using Belvara.Common.Extensions;
using Environment = Belvara.Data.Models.Environment;

namespace Belvara.Data
{
    public class EnvironmentStorage
    {
        public EnvironmentStorage(
            GlobalDbContext context,
            IFileService fileService,
            ProcessEnvironmentAccessor processEnvironmentAccessor)
        {
            _context = context;
            _fileService = fileService;
            _processEnvironmentAccessor = processEnvironmentAccessor;
        }

        public async Task<Environment> LoadEnvironment(Project project, string path)
        {
            var environment = await _fileService.ReadJson<Environment>(path);
            await LoadUserAndMergedContent(environment, project);

            return environment;
        }

        public async Task<List<Environment>> LoadEnvironments(Project project)
        {
            // Only files directly in the project directory are read; subfolders are ignored.
            var environments = await _fileService.ReadAllJsonByExtension<Environment>
                (project.GetDirectoryName(),
                 ".krenv",
                 SearchOption.TopDirectoryOnly).ToList();

            await LoadUserAndMergedContents(environments, project);

            return environments;
        }

        public async Task StoreEnvironment(Environment environment, string oldPath, Project project)
        {
            // The file path always follows the name, so renaming an environment moves its file.
            environment.Path = project.ToAbsPath(environment.Name + ".krenv");
            UpdateMergedContent(environment);

            // The database save runs before the file write, so if it throws, the file is left
            // unchanged.
            await StoreUserContent(environment, project);

            // A null oldPath, as for a new environment, compares as null rather than false, so
            // nothing is deleted. An identical path is also kept, because the write below
            // overwrites it.
            if (oldPath?.Equals(environment.Path, StringComparison.Ordinal) == false) _fileService.DeleteFileIfExists(oldPath);

            await _fileService.StoreAsJson(environment);
        }

        public async Task DeleteEnvironment(Environment environment, Project project)
        {
            await DeleteUserContent(environment, project);
            _fileService.Delete(environment);
        }

        /// <summary>
        /// ExecuteDeleteAsync issues one delete statement in the database, without loading or
        /// tracking entities, and it is not limited to a single project.
        /// </summary>
        public Task PurgeUserEnvironments() => _context.UserEnvironments.ExecuteDeleteAsync();

        public Task PurgeActiveEnvironments() => _context.ActiveEnvironments.ExecuteDeleteAsync();

        private async Task LoadUserAndMergedContents(IEnumerable<Environment> environments, Project project)
        {
            // One query fetches all of the project's user rows. ToDictionaryAsync throws if two
            // rows share an EnvironmentId.
            var userEnvironments = await _context.UserEnvironments
                .Where(ue => ue.ProjectId == project.Id)
                .ToDictionaryAsync(ue => ue.EnvironmentId);

            foreach (var environment in environments)
            {
                environment.UserContent = userEnvironments
                    .TryGetValue(environment.Id, out var userEnvironment)
                    ? userEnvironment.Content
                    : JsonUtil.EmptyObjectElement;

                UpdateMergedContent(environment);
            }
        }

        private async Task LoadUserAndMergedContent(Environment environment, Project project)
        {
            var userEnvironment = await _context.UserEnvironments
                .FirstOrDefaultAsync(e => e.EnvironmentId == environment.Id && e.ProjectId == project.Id);

            environment.UserContent = userEnvironment?.Content ?? JsonUtil.EmptyObjectElement;

            UpdateMergedContent(environment);
        }

        private async Task StoreUserContent(Environment environment, Project project)
        {
            var userEnvironment = await _context.UserEnvironments
                .FirstOrDefaultAsync(ue => ue.ProjectId == project.Id && ue.EnvironmentId == environment.Id);

            // Insert when no row exists for this project and environment, otherwise update the
            // row's content in place.
            if (userEnvironment == null)
            {
                _ = _context.UserEnvironments.Add(new UserEnvironment(project, environment, environment.UserContent));
            }
            else
            {
                userEnvironment.Content = environment.UserContent;
                _ = _context.UserEnvironments.Update(userEnvironment);
            }

            await _context.SaveChangesAsync();
        }

        private async Task DeleteUserContent(Environment environment, Project project)
        {
            // Every matching row is removed; finding none is not an error, and SaveChangesAsync
            // then has nothing to do.
            var userEnvironment = await _context.UserEnvironments
                .Where(ue => ue.ProjectId == project.Id && ue.EnvironmentId == environment.Id)
                .ToListAsync();

            _context.UserEnvironments.RemoveRange(userEnvironment);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Called after any change to global or user content, so that MergedContent always reflects
        /// both halves plus the current process values.
        /// </summary>
        private void UpdateMergedContent(Environment environment)
        {
            environment.MergedContent = JsonMerger.Merge(
                environment.GlobalContent,
                environment.UserContent,
                _processEnvironmentAccessor.Values);
        }

        private readonly GlobalDbContext _context;
        private readonly IFileService _fileService;
        private readonly ProcessEnvironmentAccessor _processEnvironmentAccessor;
    }
}
