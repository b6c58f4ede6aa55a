/*
 * Tests PasswordHelper: salted SHA-512 hashing, checking a password against its stored salt, an
 * MD5 hex digest, and the policy check with length limits and optional character kinds.
 */
using Navigator.SharedKernel.GlobalHelpers;
using Xunit;

namespace SharedKernel.Tests
{
    public class PasswordHelperTests
    {
        [Fact]
        public void HashedPasswordVerifiesAndWrongOneIsRefused()
        {
            var stored = PasswordHelper.GetSHA512HashWithSalt("Corr3ct#Horse");

            // Rehashing with the stored salt reproduces the stored hash, while changing the case
            // of a single letter does not.
            Assert.Equal(stored.Password, PasswordHelper.GetSHA512Password("Corr3ct#Horse", stored.Salt));
            Assert.NotEqual(stored.Password, PasswordHelper.GetSHA512Password("corr3ct#Horse", stored.Salt));
            // A fresh salt each time, so the same password never hashes the same twice.
            Assert.NotEqual(stored.Password, PasswordHelper.GetSHA512HashWithSalt("Corr3ct#Horse").Password);
        }

        [Fact]
        public void Md5HashIsUpperCaseHex()
        {
            // The digest comes back as 32 hex digits in upper case.
            Assert.Equal("90DAD17FCFF9DC007EECF3757E79146E", PasswordHelper.GetMd5Hash("abc"));
        }

        /// <summary>
        /// The limits are 8 to 12 characters: 7 and 13 letters fail, 8 passes. Each flag set to
        /// true requires that kind of character. All-lowercase fails the upper-case flag, and the
        /// last two rows lack a digit and a symbol respectively.
        /// </summary>
        [Theory]
        [InlineData("abcdefgh", false, false, false, true)]
        [InlineData("abcdefg", false, false, false, false)]
        [InlineData("abcdefghijklm", false, false, false, false)]
        [InlineData("abcdefgh", true, false, false, false)]
        [InlineData("Abcdefg1!", true, true, true, true)]
        [InlineData("Abcdefgh!", true, true, true, false)]
        [InlineData("Abcdefgh1", true, true, true, false)]
        public void PolicyRequiresLengthAndEachAskedForKind(string password, bool upper, bool digits, bool symbols, bool valid)
        {
            Assert.Equal(valid, PasswordHelper.IsValidPassword(password, upper, digits, symbols, 8, 12));
        }
    }
}
