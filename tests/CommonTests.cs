/*
 * Fixes the behaviour of Common's field checks and of the EncryptDecrypt helpers with sample
 * values, so a change to either shows up here.
 */
using BrisaRio.Core.Helper;
using Xunit;

namespace BrisaRio.Tests
{
    public class CommonTests
    {
        [Fact]
        public void ChecksTheFieldsThatRegistrationAndContactsValidate()
        {
            Assert.True(Common.IsValidEmailID("asha@example.com"));
            Assert.False(Common.IsValidEmailID("asha@example"));
            Assert.False(Common.IsValidEmailID("asha example@example.com"));

            Assert.True(Common.IsValidMobileNo("9876543210"));
            // A ten-digit number starting with 5 is refused, and so is an eleven-digit number.
            Assert.False(Common.IsValidMobileNo("5876543210"));
            Assert.False(Common.IsValidMobileNo("98765432101"));

            // TITLE capitalises the first letter of each word and lowers the rest; NONE returns
            // the text unchanged.
            Assert.Equal("Rao And Co", Common.ConvertTextCase("RAO and co", "TITLE"));
            Assert.Equal("RAO and co", Common.ConvertTextCase("RAO and co", "NONE"));

            Assert.True(Common.IsValidDate("2026-12-01"));
            Assert.False(Common.IsValidDate("not a date"));
        }

        [Fact]
        public void EncryptsArgumentsReversiblyAndDerivesActivationIdsOneWay()
        {
            string encrypted = EncryptDecrypt.Encrypt(@"SOFTWARE\SolriRa\TorvaDor");
            Assert.DoesNotContain(' ', encrypted);
            Assert.NotEqual(@"SOFTWARE\SolriRa\TorvaDor", encrypted);
            Assert.Equal(@"SOFTWARE\SolriRa\TorvaDor", EncryptDecrypt.Decrypt(encrypted));

            // The license form is five groups of five upper-case hex digits joined by hyphens.
            // Changing one input letter changes the output.
            Assert.Matches("^[0-9A-F]{5}(-[0-9A-F]{5}){4}$", EncryptDecrypt.EncryptLicense("ABC"));
            Assert.NotEqual(EncryptDecrypt.EncryptLicense("ABC"), EncryptDecrypt.EncryptLicense("ABD"));
        }
    }
}
