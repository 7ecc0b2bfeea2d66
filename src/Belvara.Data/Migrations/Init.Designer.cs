using System;
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Belvara.Data.Migrations;

[DbContext(typeof(GlobalDbContext))]
[Microsoft.EntityFrameworkCore.Migrations.Migration("20201104133557_Init")]
public partial class Init : Migration
{
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        modelBuilder
            .HasAnnotation("ProductVersion", "3.1.9");

        modelBuilder.Entity("Belvara.Data.Models.AuthState", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<Guid>("AuthConfigId")
                    .HasColumnType("TEXT");

                b.Property<Guid>("ProjectId")
                    .HasColumnType("TEXT");

                b.Property<string>("State")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.ToTable("AuthStates");
            });

        modelBuilder.Entity("Belvara.Data.Models.RecentProjectInfo", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("Index")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Path")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.ToTable("RecentProjects");
            });
#pragma warning restore 612, 618
    }
}
