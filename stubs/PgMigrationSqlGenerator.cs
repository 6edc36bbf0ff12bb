// Stand-in: part of the EF6 provider for PostgreSQL written for this project (see
// PgProviderServices.cs). Writes the DDL of what automatic migrations emit for a new database.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Linq;

namespace Obedar.Stubs
{
    public sealed class PgMigrationSqlGenerator : MigrationSqlGenerator
    {
        /// <summary>
        /// The providerManifestToken is ignored. Only table creation, foreign keys, indexes and
        /// history rows are written, and any other operation throws NotSupportedException, whereas
        /// the Npgsql EF6 provider also migrates drops, renames and column changes.
        /// </summary>
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            var manifest = new PgProviderManifest();
            var statements = new List<string>();
            foreach (var operation in migrationOperations)
            {
                var createTable = operation as CreateTableOperation;
                var foreignKey = operation as AddForeignKeyOperation;
                var index = operation as CreateIndexOperation;
                var history = operation as HistoryOperation;
                if (createTable != null)
                {
                    statements.Add("CREATE SCHEMA IF NOT EXISTS " + PgSqlGenerator.Quote(Schema(createTable.Name)));
                    var columns = createTable.Columns.Select(c => PgSqlGenerator.Quote(c.Name) + " " + ColumnType(c, manifest) +
                        (c.IsNullable == false ? " NOT NULL" : ""));
                    if (createTable.PrimaryKey != null)
                    {
                        columns = columns.Concat(new[] { "CONSTRAINT " + PgSqlGenerator.Quote(createTable.PrimaryKey.Name) +
                            " PRIMARY KEY (" + Columns(createTable.PrimaryKey.Columns) + ")" });
                    }
                    statements.Add("CREATE TABLE " + Name(createTable.Name) + " (" + string.Join(", ", columns) + ")");
                }
                else if (foreignKey != null)
                {
                    statements.Add("ALTER TABLE " + Name(foreignKey.DependentTable) + " ADD CONSTRAINT " + PgSqlGenerator.Quote(foreignKey.Name) +
                        " FOREIGN KEY (" + Columns(foreignKey.DependentColumns) + ") REFERENCES " + Name(foreignKey.PrincipalTable) +
                        " (" + Columns(foreignKey.PrincipalColumns) + ")" + (foreignKey.CascadeDelete ? " ON DELETE CASCADE" : ""));
                }
                else if (index != null)
                {
                    statements.Add("CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX " + PgSqlGenerator.Quote(index.Name) +
                        " ON " + Name(index.Table) + " (" + Columns(index.Columns) + ")");
                }
                else if (history != null)
                {
                    statements.AddRange(history.CommandTrees.Select(tree => new PgSqlGenerator(true).Generate(tree)));
                }
                else
                {
                    throw new NotSupportedException("The PostgreSQL stand-in does not migrate " + operation.GetType().Name + ".");
                }
            }
            return statements.Select(sql => new MigrationStatement { Sql = sql });
        }

        private static string ColumnType(ColumnModel column, PgProviderManifest manifest)
        {
            string type = column.StoreType;
            if (type == null)
            {
                TypeUsage store = manifest.GetStoreType(column.TypeUsage);
                type = store.EdmType.Name;
                if (type == "varchar")
                {
                    type += "(" + PgProviderManifest.MaxLength(store) + ")";
                }
                if (type == "numeric")
                {
                    type += "(" + (column.Precision ?? 18) + "," + (column.Scale ?? 2) + ")";
                }
            }
            if (type == "datetime2")
            {
                type = "timestamp";
            }
            if (column.IsIdentity)
            {
                type = type == "bigint" ? "bigserial" : "serial";
            }
            return type;
        }

        private static string Schema(string name)
        {
            int dot = name.IndexOf('.');
            return dot < 0 ? "dbo" : name.Substring(0, dot);
        }

        private static string Name(string name)
        {
            int dot = name.IndexOf('.');
            return PgSqlGenerator.Quote(Schema(name)) + "." + PgSqlGenerator.Quote(dot < 0 ? name : name.Substring(dot + 1));
        }

        private static string Columns(IEnumerable<string> columns)
        {
            return string.Join(", ", columns.Select(PgSqlGenerator.Quote));
        }
    }
}
