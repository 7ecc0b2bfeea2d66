using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Belvara.Data.Migrations
{
    /// <inheritdoc />
    public partial class CurrentModel : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing auth states get no environment. SQLite has no
            // Guid type, and EF Core stores it as TEXT.
            migrationBuilder.AddColumn<Guid>(
                name: "EnvironmentId",
                table: "AuthStates",
                type: "TEXT",
                nullable: true);

            // Existing rows receive an empty hash, because a non-null column added to a populated
            // table needs a default.
            migrationBuilder.AddColumn<byte[]>(
                name: "OptionsHash",
                table: "AuthStates",
                type: "BLOB",
                nullable: false,
                defaultValue: new byte[0]);

            // Keyed by ProjectId, so a project has at most one row. A null EnvironmentId is
            // allowed.
            migrationBuilder.CreateTable(
                name: "ActiveEnvironments",
                columns: table => new
                {
                    ProjectId = table.Column<Guid>(type: "TEXT", nullable: false),
                    EnvironmentId = table.Column<Guid>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ActiveEnvironments", x => x.ProjectId);
                });

            migrationBuilder.CreateTable(
                name: "AppInfos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InstallationId = table.Column<Guid>(type: "TEXT", nullable: false),
                    InstalledVersion = table.Column<string>(type: "TEXT", nullable: false),
                    InstallationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    VersionInstallationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ReleaseChannel = table.Column<int>(type: "INTEGER", nullable: false),
                    Theme = table.Column<int>(type: "INTEGER", nullable: false),
                    EncryptedAccessToken = table.Column<string>(type: "TEXT", nullable: true),
                    EncryptedRefreshToken = table.Column<string>(type: "TEXT", nullable: true),
                    LastShownUserMessageId = table.Column<long>(type: "INTEGER", nullable: false),
                    HasTakenTour = table.Column<bool>(type: "INTEGER", nullable: false),
                    TelemetryEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    Unique = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppInfos", x => x.Id);
                });

            // Content holds raw bytes. Ttl is a DateTime stored as TEXT, like the other dates in
            // this schema.
            migrationBuilder.CreateTable(
                name: "CacheItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Content = table.Column<byte[]>(type: "BLOB", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: false),
                    Ttl = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CacheItems", x => x.Id);
                });

            // The Operation_ columns hold the owned Operation's properties in this table, and
            // HistoryStorage updates them by name in raw SQL. Autoincrement keeps the ids of
            // deleted entries from being reused.
            migrationBuilder.CreateTable(
                name: "HistoryEntries",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Operation_InvokerName = table.Column<string>(type: "TEXT", nullable: false),
                    Operation_OperationType = table.Column<int>(type: "INTEGER", nullable: false),
                    Operation_TypeHint = table.Column<string>(type: "TEXT", nullable: true),
                    Operation_ImportStreamId = table.Column<Guid>(type: "TEXT", nullable: true),
                    Operation_ProjectRelativePath = table.Column<string>(type: "TEXT", nullable: false),
                    Operation_Name = table.Column<string>(type: "TEXT", nullable: false),
                    State = table.Column<int>(type: "INTEGER", nullable: false),
                    Timestamp = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HistoryEntries", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "UserEnvironments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EnvironmentId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ProjectId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Content = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserEnvironments", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "UserVariables",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserVariables", x => x.Id);
                });

            // Keyed by Name, so each named window stores a single position and size.
            migrationBuilder.CreateTable(
                name: "WindowInformations",
                columns: table => new
                {
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    X = table.Column<int>(type: "INTEGER", nullable: false),
                    Y = table.Column<int>(type: "INTEGER", nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    Maximised = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WindowInformations", x => x.Name);
                });

            // Each entry has exactly one detail row, enforced by the unique index on
            // HistoryEntryId.
            migrationBuilder.CreateTable(
                name: "HistoryEntryDetails",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    HistoryEntryId = table.Column<int>(type: "INTEGER", nullable: false),
                    OperationContent = table.Column<string>(type: "BLOB", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HistoryEntryDetails", x => x.Id);
                    // Cascade delete lets HistoryStorage delete only HistoryEntries rows; details,
                    // and through them responses, go with them while SQLite foreign key
                    // enforcement is on.
                    table.ForeignKey(
                        name: "FK_HistoryEntryDetails_HistoryEntries_HistoryEntryId",
                        column: x => x.HistoryEntryId,
                        principalTable: "HistoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Index records each response's position within its detail, and reads order by it.
            migrationBuilder.CreateTable(
                name: "HistoryEntryResponseMessages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    HistoryEntryDetailId = table.Column<int>(type: "INTEGER", nullable: false),
                    Index = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: false),
                    Content = table.Column<string>(type: "BLOB", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HistoryEntryResponseMessages", x => x.Id);
                    table.ForeignKey(
                        name: "FK_HistoryEntryResponseMessages_HistoryEntryDetails_HistoryEntryDetailId",
                        column: x => x.HistoryEntryDetailId,
                        principalTable: "HistoryEntryDetails",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite treats NULLs as distinct in unique indexes, so rows with a null EnvironmentId
            // never conflict with each other here.
            migrationBuilder.CreateIndex(
                name: "IX_AuthStates_ProjectId_EnvironmentId_AuthConfigId",
                table: "AuthStates",
                columns: new[] { "ProjectId", "EnvironmentId", "AuthConfigId" },
                unique: true);

            // Unique defaults to true and this index is unique, so at most one AppInfos row can
            // hold that value.
            migrationBuilder.CreateIndex(
                name: "IX_AppInfos_Unique",
                table: "AppInfos",
                column: "Unique",
                unique: true);

            // One cache item per key, type and project.
            migrationBuilder.CreateIndex(
                name: "IX_CacheItems_Key_Type_ProjectId",
                table: "CacheItems",
                columns: new[] { "Key", "Type", "ProjectId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HistoryEntryDetails_HistoryEntryId",
                table: "HistoryEntryDetails",
                column: "HistoryEntryId",
                unique: true);

            // Not unique, because a detail has many response rows.
            migrationBuilder.CreateIndex(
                name: "IX_HistoryEntryResponseMessages_HistoryEntryDetailId",
                table: "HistoryEntryResponseMessages",
                column: "HistoryEntryDetailId");

            // At most one row per project and environment.
            migrationBuilder.CreateIndex(
                name: "IX_UserEnvironments_ProjectId_EnvironmentId",
                table: "UserEnvironments",
                columns: new[] { "ProjectId", "EnvironmentId" },
                unique: true);

            // Variable names are unique within a project only.
            migrationBuilder.CreateIndex(
                name: "IX_UserVariables_Name_ProjectId",
                table: "UserVariables",
                columns: new[] { "Name", "ProjectId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Child tables are dropped before their parents (responses, then details, then
            // entries), so no foreign key refers to a table that is already gone.
            migrationBuilder.DropTable(
                name: "ActiveEnvironments");

            migrationBuilder.DropTable(
                name: "AppInfos");

            migrationBuilder.DropTable(
                name: "CacheItems");

            migrationBuilder.DropTable(
                name: "HistoryEntryResponseMessages");

            migrationBuilder.DropTable(
                name: "UserEnvironments");

            migrationBuilder.DropTable(
                name: "UserVariables");

            migrationBuilder.DropTable(
                name: "WindowInformations");

            migrationBuilder.DropTable(
                name: "HistoryEntryDetails");

            migrationBuilder.DropTable(
                name: "HistoryEntries");

            // The index includes EnvironmentId, so it is dropped before that column is removed.
            migrationBuilder.DropIndex(
                name: "IX_AuthStates_ProjectId_EnvironmentId_AuthConfigId",
                table: "AuthStates");

            // Down removes only what Up added to AuthStates, and the table itself stays.
            migrationBuilder.DropColumn(
                name: "EnvironmentId",
                table: "AuthStates");

            migrationBuilder.DropColumn(
                name: "OptionsHash",
                table: "AuthStates");
        }
    }
}
