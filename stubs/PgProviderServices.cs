// Stand-in: an Entity Framework 6 provider for PostgreSQL, written for this project because no
// package registry here serves one. It turns EF6's command trees into PostgreSQL SQL and hands
// connections, commands and readers to Npgsql. Registered for the invariant name "Npgsql".
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Migrations.Sql;
using System.IO;
using System.Linq;
using System.Xml;
using Npgsql;

namespace Obedar.Stubs
{
    public sealed class PgProviderServices : DbProviderServices
    {
        public static readonly PgProviderServices Instance = new PgProviderServices();

        private PgProviderServices()
        {
            AddDependencyResolver(new SingletonDependencyResolver<Func<MigrationSqlGenerator>>(
                () => new PgMigrationSqlGenerator(), "Npgsql"));
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var generator = new PgSqlGenerator(false);
            string sql = generator.Generate(commandTree);
            var parameters = commandTree.Parameters
                .Select(p => new KeyValuePair<string, TypeUsage>(p.Key, p.Value))
                .Concat(generator.Parameters.Select(p => new KeyValuePair<string, TypeUsage>(p.Key, p.Value.ResultType)))
                .ToList();
            var values = generator.Parameters.ToDictionary(p => p.Key, p => p.Value.Value);

            return new CommandDefinition(() =>
            {
                var command = new NpgsqlCommand(sql);
                foreach (var p in parameters)
                {
                    var parameter = new NpgsqlParameter { ParameterName = p.Key, DbType = GetDbType(p.Value) };
                    object value;
                    if (values.TryGetValue(p.Key, out value))
                    {
                        parameter.Value = value;
                    }
                    command.Parameters.Add(parameter);
                }
                return command;
            });
        }

        private sealed class CommandDefinition : DbCommandDefinition
        {
            private readonly Func<DbCommand> create;

            public CommandDefinition(Func<DbCommand> create)
            {
                this.create = create;
            }

            public override DbCommand CreateCommand()
            {
                return create();
            }
        }

        internal static DbType GetDbType(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int16: return DbType.Int16;
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Decimal: return DbType.Decimal;
                case PrimitiveTypeKind.Double: return DbType.Double;
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                case PrimitiveTypeKind.Binary: return DbType.Binary;
                // Byte, Single, Guid, Time and the other unlisted kinds fall to DbType.String
                // here, whereas the Npgsql provider sends each with its own type.
                default: return DbType.String;
            }
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // Always answers 15 without touching the connection, unlike the Npgsql EF6 provider,
            // which reports the connected server's version.
            return "15";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new PgProviderManifest();
        }

        /// <summary>
        /// A database exists when a connection to it opens; PostgreSQL answers 3D000 for a missing one.
        /// </summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            if (connection.State == ConnectionState.Open)
            {
                return true;
            }
            try
            {
                using (var probe = new NpgsqlConnection(connection.ConnectionString))
                {
                    probe.Open();
                }
                return true;
            }
            catch (PostgresException e) when (e.SqlState == "3D000")
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the database through the server's maintenance database, sorting text by the
        /// Slovak alphabet as the code's SQL Server collation did; the tables come from migrations.
        /// </summary>
        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
            string database = builder.Database;
            builder.Database = "postgres";
            using (var maintenance = new NpgsqlConnection(builder.ConnectionString))
            using (var command = new NpgsqlCommand("CREATE DATABASE " + PgSqlGenerator.Quote(database) +
                " LOCALE_PROVIDER icu ICU_LOCALE 'sk' TEMPLATE template0", maintenance))
            {
                maintenance.Open();
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// The store types of the model: datetime2, which the model names, is a PostgreSQL timestamp.
    /// </summary>
    public sealed class PgProviderManifest : DbXmlEnabledProviderManifest
    {
        /// <summary>
        /// Declares no store functions, unlike the Npgsql provider's manifest, which lists
        /// PostgreSQL's functions.
        /// </summary>
        private const string Manifest =
            "<ProviderManifest Namespace=\"PostgreSQL\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>" +
            "<Type Name=\"smallint\" PrimitiveTypeKind=\"Int16\" />" +
            "<Type Name=\"integer\" PrimitiveTypeKind=\"Int32\" />" +
            "<Type Name=\"bigint\" PrimitiveTypeKind=\"Int64\" />" +
            "<Type Name=\"double precision\" PrimitiveTypeKind=\"Double\" />" +
            "<Type Name=\"boolean\" PrimitiveTypeKind=\"Boolean\" />" +
            "<Type Name=\"numeric\" PrimitiveTypeKind=\"Decimal\"><FacetDescriptions>" +
            "<Precision Minimum=\"1\" Maximum=\"38\" DefaultValue=\"18\" Constant=\"false\" />" +
            "<Scale Minimum=\"0\" Maximum=\"38\" DefaultValue=\"2\" Constant=\"false\" /></FacetDescriptions></Type>" +
            "<Type Name=\"text\" PrimitiveTypeKind=\"String\"><FacetDescriptions>" +
            "<MaxLength DefaultValue=\"1073741823\" Constant=\"true\" />" +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"false\" Constant=\"true\" /></FacetDescriptions></Type>" +
            "<Type Name=\"varchar\" PrimitiveTypeKind=\"String\"><FacetDescriptions>" +
            "<MaxLength Minimum=\"1\" Maximum=\"10485760\" DefaultValue=\"10485760\" Constant=\"false\" />" +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"false\" Constant=\"true\" /></FacetDescriptions></Type>" +
            "<Type Name=\"timestamp\" PrimitiveTypeKind=\"DateTime\"><FacetDescriptions>" +
            "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\" /></FacetDescriptions></Type>" +
            "<Type Name=\"datetime2\" PrimitiveTypeKind=\"DateTime\"><FacetDescriptions>" +
            "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\" /></FacetDescriptions></Type>" +
            "<Type Name=\"bytea\" PrimitiveTypeKind=\"Binary\"><FacetDescriptions>" +
            "<MaxLength DefaultValue=\"2147483647\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"false\" Constant=\"true\" /></FacetDescriptions></Type>" +
            "</Types><Functions /></ProviderManifest>";

        public PgProviderManifest()
            : base(XmlReader.Create(new StringReader(Manifest)))
        {
        }

        public override string NamespaceName
        {
            get { return "PostgreSQL"; }
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every information request throws, so EF cannot get the store schema definition or
            // mapping from this manifest; the Npgsql manifest returns them.
            throw new ProviderIncompatibleException("The PostgreSQL stand-in has no " + informationType + ".");
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '\\';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }

        public override bool SupportsInExpression()
        {
            return true;
        }

        internal static int? MaxLength(TypeUsage type)
        {
            Facet facet;
            return type.Facets.TryGetValue("MaxLength", false, out facet) && !facet.IsUnbounded && facet.Value != null
                ? (int?)facet.Value : null;
        }

        private static byte Facet(TypeUsage type, string name, byte defaultValue)
        {
            Facet facet;
            return type.Facets.TryGetValue(name, false, out facet) && facet.Value != null ? (byte)facet.Value : defaultValue;
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            string name = storeType.EdmType.Name;
            PrimitiveType edmType = StoreTypeNameToEdmPrimitiveType[name];
            int? maxLength = MaxLength(storeType);
            switch (name)
            {
                case "varchar":
                    if (maxLength != null)
                    {
                        return TypeUsage.CreateStringTypeUsage(edmType, true, false, maxLength.Value);
                    }
                    return TypeUsage.CreateStringTypeUsage(edmType, true, false);
                case "text":
                    return TypeUsage.CreateStringTypeUsage(edmType, true, false);
                case "bytea":
                    return TypeUsage.CreateBinaryTypeUsage(edmType, false);
                case "numeric":
                    return TypeUsage.CreateDecimalTypeUsage(edmType, Facet(storeType, "Precision", 18), Facet(storeType, "Scale", 2));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edmType);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var store = StoreTypeNameToStorePrimitiveType;
            int? maxLength = MaxLength(edmType);
            switch (((PrimitiveType)edmType.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    if (maxLength != null)
                    {
                        return TypeUsage.CreateStringTypeUsage(store["varchar"], true, false, maxLength.Value);
                    }
                    return TypeUsage.CreateStringTypeUsage(store["text"], true, false);
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(store["numeric"], Facet(edmType, "Precision", 18), Facet(edmType, "Scale", 2));
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(store["bytea"], false);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(store[PgSqlGenerator.TypeName(edmType)]);
            }
        }
    }
}
