/*
 * Creates and removes the two SQLite tables AuthStates and RecentProjects. Up gives each an
 * autoincrementing integer primary key and makes every other column non-nullable, and Down drops
 * both tables again.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Belvara.Data.Migrations;

public partial class Init : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // AuthStates keys a stored State string by an AuthConfigId and ProjectId pair, but no
        // unique index or foreign key is declared, so duplicate pairs are not rejected by the
        // schema.
        migrationBuilder.CreateTable(
            name: "AuthStates",
            columns: table => new
            {
                Id = table.Column<int>(nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                AuthConfigId = table.Column<Guid>(nullable: false),
                ProjectId = table.Column<Guid>(nullable: false),
                State = table.Column<string>(nullable: false)
            },
            constraints: table => { table.PrimaryKey("PK_AuthStates", x => x.Id); });

        migrationBuilder.CreateTable(
            name: "RecentProjects",
            columns: table => new
            {
                Id = table.Column<int>(nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                Name = table.Column<string>(nullable: false),
                Path = table.Column<string>(nullable: false),
                Index = table.Column<int>(nullable: false)
            },
            constraints: table => { table.PrimaryKey("PK_RecentProjects", x => x.Id); });
    }

    /// <summary>
    /// Neither table references the other, so the order of the two drops does not matter.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(
            name: "AuthStates");

        migrationBuilder.DropTable(
            name: "RecentProjects");
    }
}
