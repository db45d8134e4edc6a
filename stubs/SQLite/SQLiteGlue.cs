// Stand-in glue for EF6 on SQLite (no SQL Server runs here): the provider registration, an interceptor for the
// last_rows_affected() that e_sqlite3 lacks, and a migration SQL generator for the operations that automatic
// migrations from an empty database produce, which System.Data.SQLite.EF6 does not ship.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Globalization;
using System.Linq;

namespace SQLiteGlue
{
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetMigrationSqlGenerator("System.Data.SQLite", () => new SQLiteMigrationSqlGenerator());
            AddInterceptor(new ChangesInterceptor());
        }
    }

    public class ChangesInterceptor : DbCommandInterceptor
    {
        public override void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            command.CommandText = command.CommandText.Replace("last_rows_affected()", "changes()");
        }
    }

    public class SQLiteMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            var manifest = DbConfiguration.DependencyResolver.GetService<DbProviderServices>("System.Data.SQLite").GetProviderManifest(providerManifestToken);
            var operations = migrationOperations.ToList();
            var created = operations.OfType<CreateTableOperation>().Select(t => t.Name).ToList();
            foreach (var operation in operations)
            {
                string sql;
                if (operation is CreateTableOperation table)
                {
                    sql = createTable(table, operations.OfType<AddForeignKeyOperation>().Where(f => f.DependentTable == table.Name), manifest);
                }
                else if (operation is CreateIndexOperation index)
                {
                    // Index names are the table name, an underscore and the index name, whereas
                    // EF's SQL Server generator uses the index name alone; SQLite index names must
                    // be unique across the whole database.
                    sql = string.Format("CREATE {0}INDEX {1} ON {2} ({3})", index.IsUnique ? "UNIQUE " : "",
                        quote(name(index.Table) + "_" + index.Name), quote(name(index.Table)), string.Join(", ", index.Columns.Select(quote)));
                }
                else if (operation is AddForeignKeyOperation foreignKey && created.Contains(foreignKey.DependentTable))
                {
                    continue;
                }
                else if (operation is HistoryOperation history)
                {
                    foreach (var tree in history.CommandTrees.Cast<DbInsertCommandTree>())
                    {
                        var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
                        yield return new MigrationStatement { Sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})",
                            quote(((DbScanExpression)tree.Target.Expression).Target.Table),
                            string.Join(", ", clauses.Select(c => quote(((DbPropertyExpression)c.Property).Property.Name))),
                            string.Join(", ", clauses.Select(c => literal(((DbConstantExpression)c.Value).Value)))) };
                    }
                    continue;
                }
                else
                {
                    // Any other operation, such as dropping a table or adding a column, throws
                    // here, whereas EF's SQL Server generator writes SQL for it.
                    throw new NotSupportedException(operation.GetType().Name + " is not supported on SQLite");
                }
                yield return new MigrationStatement { Sql = sql };
            }
        }

        private static string createTable(CreateTableOperation table, IEnumerable<AddForeignKeyOperation> foreignKeys, DbProviderManifest manifest)
        {
            var keys = table.PrimaryKey.Columns;
            var lines = table.Columns.Select(c => quote(c.Name) + " " + (c.IsIdentity && keys.Count == 1
                ? "INTEGER PRIMARY KEY AUTOINCREMENT"
                : manifest.GetStoreType(c.TypeUsage).EdmType.Name + (c.IsNullable == false ? " NOT NULL" : ""))).ToList();
            if (!table.Columns.Any(c => c.IsIdentity && keys.Count == 1))
            {
                lines.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(quote)) + ")");
            }
            lines.AddRange(foreignKeys.Select(f => string.Format("FOREIGN KEY ({0}) REFERENCES {1} ({2}){3}",
                string.Join(", ", f.DependentColumns.Select(quote)), quote(name(f.PrincipalTable)),
                string.Join(", ", f.PrincipalColumns.Select(quote)), f.CascadeDelete ? " ON DELETE CASCADE" : "")));
            return "CREATE TABLE " + quote(name(table.Name)) + " (" + string.Join(", ", lines) + ")";
        }

        // EF names tables "dbo.Name"; SQLite has no schemas, and the provider's queries use the plain name.
        private static string name(string table)
        {
            return table.Substring(table.LastIndexOf('.') + 1);
        }

        private static string quote(string identifier)
        {
            return "\"" + identifier + "\"";
        }

        private static string literal(object value)
        {
            if (value is byte[] bytes)
            {
                return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
            }
            return value is string text ? "'" + text.Replace("'", "''") + "'" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
