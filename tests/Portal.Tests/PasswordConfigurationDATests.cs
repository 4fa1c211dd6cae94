/*
 * Walks PasswordConfigurationDA through its single-record life on a fresh SqlServerStub. At first
 * there is nothing to read or update, one insert is allowed and a second is refused, and then an
 * update's read-back keeps the original CreatedBy.
 */
using Portal.DataAccess;
using Portal.Models;
using Stubs;
using Xunit;

namespace Portal.Tests
{
    public class PasswordConfigurationDATests
    {
        [Fact]
        public void OneConfigurationIsInsertedUpdatedAndRead()
        {
            using var server = new SqlServerStub();
            var passwords = new PasswordConfigurationDA(Setting.ConnectionStringFor(server));
            var config = new PasswordConfiguration
            {
                PasswordLength = 8,
                FirstLetter = "Upper",
                PasswordContain = "Digit",
                MaxAttempt = 3,
                PasswordAgeDays = 90,
                ExpiryNotifyDays = 7,
                CreatedBy = 1,
            };
            Assert.Null(passwords.GetPasswordConfigurationDetail());
            // Update reports false while no configuration is stored.
            Assert.False(passwords.PasswordConfigurationUpdate(config));
            Assert.True(passwords.PasswordConfigurationInsert(config));
            // A second insert fails once a configuration exists.
            Assert.False(passwords.PasswordConfigurationInsert(config));

            config.PasswordLength = 12;
            config.ModifiedBy = 2;
            Assert.True(passwords.PasswordConfigurationUpdate(config));
            PasswordConfiguration stored = passwords.GetPasswordConfigurationDetail();
            // The update set only PasswordLength and ModifiedBy, and CreatedBy still reads 1.
            Assert.Equal((12, "Upper", 1, 2), (stored.PasswordLength, stored.FirstLetter, stored.CreatedBy, stored.ModifiedBy));
        }
    }
}
