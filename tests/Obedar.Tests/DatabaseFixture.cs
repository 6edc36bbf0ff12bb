using System.Configuration;
using Npgsql;
using Obedar.Model;
using Xunit;

namespace Obedar.Tests
{
    /// <summary>
    /// Empties the test database once; the first context use then migrates and seeds it, as the
    /// program does on its first start.
    /// </summary>
    public class DatabaseFixture
    {
        public DatabaseFixture()
        {
            using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString))
            using (var command = new NpgsqlCommand("DROP SCHEMA IF EXISTS dbo CASCADE", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            using (var context = new ObedarContext())
            {
                context.Database.Initialize(false);
            }
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
