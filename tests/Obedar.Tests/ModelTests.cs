/*
 * Checks model helpers that need no database: the hash for stored passwords and the Slovak display
 * texts for order states and user roles. The assembly attribute turns off parallel runs for the
 * whole test assembly, so the database and site tests never overlap.
 */
using Obedar.Membership;
using Obedar.Model;
using Obedar.Security;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obedar.Tests
{
    public class ModelTests
    {
        [Fact]
        public void CreateHashGivesSha256HexThatValidateUserCompares()
        {
            // The expected value is the lowercase hex SHA-256 of the test input: 64 characters for
            // 32 bytes.
            Assert.Equal("5e884898da28047151d0e56f8dc6292773603d0d6aabbdd62a11ef721d1542d8",
                SecurityMethods.CreateHash("password", SecurityMethods.HashAlgorithmType.SHA256));
        }

        [Theory]
        [InlineData(Order.OrderState.Active, "Aktívna")]
        [InlineData(Order.OrderState.Processed, "Spracovaná")]
        [InlineData(Order.OrderState.Deleted, "Zrušená")] // Canceled is the same value
        [InlineData((Order.OrderState)9, "Neznámy")]
        public void OrderStateDescription(Order.OrderState state, string text)
        {
            Assert.Equal(text, Order.GetStateDescription((int)state));
        }

        [Theory]
        [InlineData(UserRoles.Administrator, "Administrátor")]
        [InlineData(UserRoles.Employee, "Zamestnanec")]
        [InlineData(UserRoles.Customer, "Neznámy")]
        [InlineData(null, "Neznámy")]
        public void RoleDescription(UserRoles? role, string text)
        {
            Assert.Equal(text, new User { Role = (int?)role }.GetRoleDescription());
        }
    }
}
