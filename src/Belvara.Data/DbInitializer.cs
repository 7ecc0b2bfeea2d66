/*
 * Prepares the global database before use by creating the folder for its file and applying Entity
 * Framework migrations.
 */
using Belvara.Data.Api.FileSystem;
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data;

public class DbInitializer(GlobalDbContext dbContext, IPathProvider pathProvider, IFileService fileService)
{
    private readonly GlobalDbContext _dbContext = dbContext;
    private readonly IPathProvider _pathProvider = pathProvider;
    private readonly IFileService _fileService = fileService;

    public void Initialize()
    {
        // The folder must exist first so the database file has a place when migration creates or
        // opens it.
        EnsureDbDirectoryExists();
        _dbContext.Database.Migrate();
    }

    private void EnsureDbDirectoryExists()
    {
        var dbFileDirectory = Path.GetDirectoryName(_pathProvider.GlobalDbFile);

        // Path.GetDirectoryName returns null for a root path, and in that case no folder is
        // created.
        if (dbFileDirectory is not null)
        {
            _fileService.EnsureDirectory(dbFileDirectory);
        }
    }
}
