/*
 * Persists serialized authentication state per project, active environment and auth configuration,
 * together with a hash of the options it was produced under. Loading returns a fresh instance of
 * the requested type when nothing is stored or when the options hash no longer matches, so changed
 * options silently discard old state. Storing replaces earlier entries for the same key by
 * deleting them first.
 */
using System.Security.Cryptography;
using Belvara.Common.Cryptography;
using Belvara.Common.Extensions;
using Belvara.Common.Utils;
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data;

public class AuthStateStorage
{
    private readonly GlobalDbContext _context;

    public AuthStateStorage(GlobalDbContext context)
    {
        _context = context;
    }

    public Task Purge()
    {
        // Bulk delete run directly in the database; it bypasses the change tracker and needs no
        // SaveChanges.
        return _context.AuthStates.ExecuteDeleteAsync();
    }

    public async Task<object> LoadAuthState(Project project, Guid id, object options, Type stateType)
    {
        // With no active environment the id is null, which only matches rows stored without an
        // environment.
        var envId = project.ActiveEnvironment?.Id;
        var authState = await _context.AuthStates
                                       .FirstOrDefaultAsync(a => a.ProjectId == project.Id && a.EnvironmentId == envId && id == a.AuthConfigId);

        if (authState == null)
        {
            return stateType.NewInstance();
        }

        var optionsHash = GetOptionsJsonHash(options);
        if (!authState.OptionsHash.SequenceEqual(optionsHash))
        {
            // options changed, thus we need to drop existing state
            return stateType.NewInstance();
        }

        return authState.State.Deserialize(stateType);
    }

    public async Task StoreAuthState(Project project, Guid authId, object state, object options)
    {
        // The delete saves on its own, so the old rows are already gone before the new one is
        // added and saved.
        await DeleteAuthState(project, authId);

        var optionsHash = GetOptionsJsonHash(options);

        var authState = new AuthState(project, authId, state.Serialize(), optionsHash);
        _context.AuthStates.Add(authState);
        await _context.SaveChangesAsync();
    }

    public async Task DeleteAuthState(Project project, Guid authId)
    {
        var envId = project.ActiveEnvironment?.Id;
        var existingStates = await _context.AuthStates
                                           .Where(a => a.ProjectId == project.Id && a.EnvironmentId == envId && a.AuthConfigId == authId)
                                           .ToListAsync();
        _context.AuthStates.RemoveRange(existingStates);
        await _context.SaveChangesAsync();
    }

    public async Task DeleteAuthStateAllEnvironments(Project project, Guid authId)
    {
        // Unlike DeleteAuthState, this does not filter by environment, so it removes the rows for
        // every environment of the project.
        var existingStates = await _context.AuthStates.Where(a => a.ProjectId == project.Id && a.AuthConfigId == authId).ToListAsync();
        _context.AuthStates.RemoveRange(existingStates);
        await _context.SaveChangesAsync();
    }

    private byte[] GetOptionsJsonHash(object options)
    {
        using var b = new HashBuilder();
        b.Append(options.Serialize());
        return b.BuildBytesAndReset();
    }
}
