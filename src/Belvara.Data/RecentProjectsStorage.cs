/*
 * Keeps the recent-projects list in the global database. Each entry has an Index, and a higher
 * Index means more recently used. Adding a project either moves an existing entry to the top or
 * trims the list and inserts a new row. Rename and remove operations find entries by path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;

namespace Belvara.Data;

public class RecentProjectsStorage
{
    private readonly GlobalDbContext _context;
    private const int MaxRecentProjects = 10;

    public RecentProjectsStorage(GlobalDbContext context)
    {
        _context = context;
    }

    public Task Purge()
    {
        return _context.RecentProjects.ExecuteDeleteAsync();
    }

    public async Task AddMostRecentProject(IProject project)
    {
        // Casting to int? makes MaxAsync return null on an empty table instead of throwing, so the
        // first project gets index 1.
        var maxIndex = await _context.RecentProjects.Select(p => (int?)p.Index).MaxAsync() ?? 0;

        var existingEntry = await _context.RecentProjects.FirstOrDefaultAsync(r => r.Path == project.Path);
        // Nothing to change when the path already has an entry with the same name and the highest
        // index.
        if (existingEntry?.Path == project.Path && existingEntry.Name == project.Name && maxIndex == existingEntry.Index)
        {
            return;
        }

        // An existing entry is moved to the top by taking maxIndex + 1. No trimming is needed,
        // because the row count does not grow.
        if (existingEntry != null)
        {
            existingEntry.Name = project.Name;
            existingEntry.Index = maxIndex + 1;
            await _context.SaveChangesAsync();
            return;
        }

        // Delete old ones
        await _context.RecentProjects.OrderByDescending(x => x.Index).Skip(MaxRecentProjects - 1).ExecuteDeleteAsync();

        // The delete above keeps the nine highest indices, so at most ten rows remain after this
        // insert. For example, with ten rows indexed 1 to 10, the row with index 1 is deleted and
        // the new row gets 11.
        _context.RecentProjects.Add(new RecentProjectInfo(project, maxIndex + 1));
        await _context.SaveChangesAsync();
    }

    public async Task<List<RecentProjectInfo>> GetRecentProjects()
    {
        // Sorted by descending Index, so the most recently used project comes first.
        return await _context.RecentProjects.OrderByDescending(x => x.Index).ToListAsync();
    }

    public async Task RemoveRecentProject(string path)
    {
        var project = await _context.RecentProjects.FirstOrDefaultAsync(x => x.Path == path);
        if (project == null)
        {
            return;
        }

        _context.RecentProjects.Remove(project);
        await _context.SaveChangesAsync();
    }

    /// <summary>
    /// Updates path and name in place and leaves Index unchanged, so a rename does not move the
    /// entry.
    /// </summary>
    public async Task ProjectRenamed(string oldPath, string newPath, string newName)
    {
        var recentProject = await _context.RecentProjects.FirstOrDefaultAsync(x => x.Path == oldPath);
        if (recentProject == null)
        {
            return;
        }

        recentProject.Path = newPath;
        recentProject.Name = newName;
        await _context.SaveChangesAsync();
    }
}
