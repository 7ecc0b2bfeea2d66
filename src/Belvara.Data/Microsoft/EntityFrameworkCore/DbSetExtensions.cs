/*
 * Extends EF Core sets with helpers for raw SQL text that resolve provider-quoted table and column
 * names from the model. It also adds bulk-update wrappers that check how many rows were affected.
 * The name lookups throw InvalidOperationException when the model lacks the entity, property or
 * table name.
 */
using System.Linq.Expressions;
using Belvara.Data.Exceptions;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;

namespace Microsoft.EntityFrameworkCore;

public static class DbSetExtensions
{
    public static string GetDelimitedColumnName<TEntity, TProperty>(this DbSet<TEntity> set, Expression<Func<TEntity, TProperty>> propExpr) where TEntity : class
    {
        return set.GetDelimitedColumnName<TEntity, TEntity, TProperty>(propExpr);
    }

    /// <summary>
    /// TEntity may differ from the set's type, for a property of another entity type that shares
    /// the set's table. The column name is resolved for that table.
    /// </summary>
    public static string GetDelimitedColumnName<TTableEntity, TEntity, TProperty>(this DbSet<TTableEntity> set, Expression<Func<TEntity, TProperty>> propExpr) where TTableEntity : class where TEntity : class
    {
        var column = set.EntityType
                         .Model
                         .FindEntityType(typeof(TEntity))
                         ?.FindProperty(propExpr .GetMemberAccess())
                         ?.GetColumnName(StoreObjectIdentifier.Create(set.EntityType, StoreObjectType.Table)!.Value)
                     ?? throw new InvalidOperationException($"Could not find column {propExpr} on {typeof(TEntity)}");

        return set.GetService<ISqlGenerationHelper>().DelimitIdentifier(column);
    }

    public static string GetDelimitedSchemaAndTableName<TEntity>(this DbSet<TEntity> set) where TEntity : class
    {
        var helper = set.GetService<ISqlGenerationHelper>();
        var schemaAndTableName = set.EntityType.GetTableName() ?? throw new InvalidOperationException($"Could not find table name of {typeof(TEntity)}");
        // With a null schema, only the table name is delimited.
        return helper.DelimitIdentifier(schemaAndTableName, schema: set.EntityType.GetSchema());
    }

    internal static async Task ExecuteSingleUpdateAsync<T>(this IQueryable<T> q, Action<UpdateSettersBuilder<T>> setPropertyCalls, CancellationToken cancellationToken = default)
    {
        await q.ExecuteUpdatesAsync(1, setPropertyCalls, cancellationToken);
    }

    internal static async Task ExecuteUpdatesAsync<T>(this IQueryable<T> q, int expectedCount, Action<UpdateSettersBuilder<T>> setPropertyCalls, CancellationToken cancellationToken = default)
    {
        // The update has already run in the database by the time the count is checked. For
        // example, expecting 1 but matching 0 rows throws with (1, 0), and any rollback depends on
        // a surrounding transaction.
        var count = await q.ExecuteUpdateAsync(setPropertyCalls, cancellationToken);
        if (count != expectedCount)
        {
            throw new DbUpdateRowsAffectedException(expectedCount, count);
        }
    }
}
