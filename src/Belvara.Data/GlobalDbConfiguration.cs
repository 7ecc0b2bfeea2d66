/*
 * Points EF Core at a SQLite database file whose path comes from the path provider, with foreign
 * key enforcement turned on.
 */
using Belvara.Data.Api.FileSystem;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data
{
    public class GlobalDbConfiguration
    {
        public GlobalDbConfiguration(IPathProvider pathProvider)
        {
            _pathProvider = pathProvider;
        }

        public virtual void Configure(DbContextOptionsBuilder options)
        {
            // SQLite does not enforce foreign key constraints unless this is enabled on the
            // connection.
            var connectionString = new SqliteConnectionStringBuilder
            {
                DataSource = _pathProvider.GlobalDbFile,
                ForeignKeys = true
            }.ConnectionString;

            _ = options.UseSqlite(connectionString);
        }

        private readonly IPathProvider _pathProvider;
    }
}
