/*
 * Reads and replaces a project's user variables, stored as name and JSON value rows in the global
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data;

public class UserVariableStorage
{
    private readonly GlobalDbContext _dbContext;

    public UserVariableStorage(GlobalDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// ToDictionaryAsync throws ArgumentException if two rows of the project share a name.
    /// </summary>
    public Task<Dictionary<string, JsonElement>> GetAll(Guid projectId)
    {
        return _dbContext.UserVariables.Where(v => v.ProjectId == projectId)
            .ToDictionaryAsync(v => v.Name, v => v.Value);
    }

    /// <summary>
    /// Replaces all of the project's variables. ExecuteDelete runs against the database at once,
    /// not as part of SaveChanges, so the old rows are already gone if SaveChanges later fails.
    /// </summary>
    public void Store(Guid projectId, IReadOnlyDictionary<string, JsonElement> variables)
    {
        // Store all - remove existing first
        RemoveAll(projectId);

        _dbContext.UserVariables.AddRange(variables.Select(v => new UserVariable(projectId, v.Key, v.Value)));
        _dbContext.SaveChanges();
    }

    /// <summary>
    /// Deletes the variables of every project, not just one.
    /// </summary>
    public async Task RemoveAll()
    {
        await _dbContext.UserVariables.ExecuteDeleteAsync();
    }

    private void RemoveAll(Guid projectId)
    {
        _dbContext.UserVariables.Where(x => x.ProjectId == projectId).ExecuteDelete();
    }
}
