/*
 * Hashes passwords and checks them against a configurable complexity rule. GetMd5Hash returns an
 * upper-case hex MD5 digest. GetSHA512HashWithSalt makes a fresh random salt through RNG and
 * returns it with the hash. GetSHA512Password recomputes the hash from a stored salt so that the
 * two results can be compared. Both SHA-512 methods hash the UTF-8 password bytes followed by the
 * UTF-8 bytes of the Base64 salt text, and IsValidPassword builds one anchored regex from
 * lookahead fragments plus a length range.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Navigator.SharedKernel.GlobalHelpers
{
  public static class PasswordHelper
  {
    #region CONSTANTS

    /// <summary>
    /// Placeholders {0} to {2} take one lookahead each, and {3} and {4} are the minimum and maximum
    /// length. The doubled braces survive string.Format as literal braces, so min 8 and max 20 end
    /// in ".{8,20}$", which bounds the whole password because of the ^ and $ anchors.
    /// </summary>
    private const string PasswordRegexFormat = "^(?=.[a-z]*){0}{1}{2}.{{{3},{4}}}$";
    /// <summary>
    /// The required fragments use ".*" so the character class may appear anywhere in the password.
    /// Each flag picks either the required or the optional fragment, so the format always receives
    /// three lookaheads.
    /// </summary>
    private const string UpperCaseRequiredRegex = "(?=.*[A-Z])", UpperCaseOptionalRegex = "(?=.[A-Z]*)", DigitsRequiredRegex = "(?=.*\\d)", DigitsOptionalRegex = "(?=.\\d*)", SymbolsRequiredRegex = "(?=.*[#$^+=!*()@%&])", SymbolsOptionalRegex = "(?=.[#$^+=!*()@%&]*)";

    #endregion
    #region PASSWORD-HASHERS

    /// <summary>
    /// Generates an upper-case hexadecimal MD5 hash of the UTF-8 bytes of <paramref name="password"/>.
    /// </summary>
    public static string GetMd5Hash(string password)
    {
      try
      {
        var sb = new StringBuilder();
        using (var md5 = new MD5CryptoServiceProvider())
        {
          var hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
          foreach (var item in hashBytes)
          {
            // "X2" writes each byte as two upper-case hex digits, so the 16-byte MD5 digest
            // becomes a 32-character string.
            sb.Append(item.ToString("X2"));
          }
        }

        return sb.ToString();
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Get HashWithSaltResult for password.
    /// </summary>
    /// <param name="password"></param>
    /// <returns></returns>
    public static HashWithSaltResult GetSHA512HashWithSalt(string password)
    {
      // This is a byte count: 64 random bytes become an 88-character Base64 string, and it is that
      // text, not the raw bytes, which is hashed and stored as the salt.
      var saltLength = 64;
      var hasher = SHA512.Create();
      var saltString = RNG.GenerateRandomCryptographicKey(saltLength);
      var bytePassword = Encoding.UTF8.GetBytes(password);
      var byteSalt = Encoding.UTF8.GetBytes(saltString);

      var byteCollection = new List<byte>();
      // Password bytes come first and salt bytes second; GetSHA512Password uses the same order,
      // and changing it in one place only would make stored hashes never match again.
      byteCollection.AddRange(bytePassword);
      byteCollection.AddRange(byteSalt);

      var hashValue = hasher.ComputeHash(byteCollection.ToArray());
      // The 64-byte SHA-512 digest becomes an 88-character Base64 string, stored alongside the
      // salt that produced it.
      var result = new HashWithSaltResult(saltString, Convert.ToBase64String(hashValue));

      return result;
    }

    /// <summary>
    /// Get SHA512 hash value for password and salt.
    /// </summary>
    /// <param name="password"></param>
    /// <param name="salt"></param>
    /// <returns></returns>
    public static string GetSHA512Password(string password, string salt)
    {
      var hasher = SHA512.Create();
      var byteSalt = Encoding.UTF8.GetBytes(salt);
      var bytePassword = Encoding.UTF8.GetBytes(password);

      var byteCollection = new List<byte>();
      // Must match the password-then-salt order used in GetSHA512HashWithSalt, or a correct
      // password will not reproduce its stored hash.
      byteCollection.AddRange(bytePassword);
      byteCollection.AddRange(byteSalt);

      var hashValue = hasher.ComputeHash(byteCollection.ToArray());
      return Convert.ToBase64String(hashValue);
    }

    #endregion
    #region PASSWORD-VALIDATORS

    /// <summary>
    /// Checks that the password length lies between <paramref name="minLength"/> and <paramref name="maxLength"/>, optionally requiring an upper case letter, a numeral (0-9) and a special character (#, $, ^, +, =, !, *, (, ), @, %, &amp;).
    /// </summary>
    /// <param name="password"></param>
    /// <param name="isUpperCaseRequired"></param>
    /// <param name="isDigitsRequired"></param>
    /// <param name="isSymbolsRequired"></param>
    /// <param name="minLength"></param>
    /// <param name="maxLength"></param>
    /// <returns></returns>
    public static bool IsValidPassword(string password, bool isUpperCaseRequired, bool isDigitsRequired, bool isSymbolsRequired, int minLength, int maxLength) =>
      Regex.IsMatch(password,
                    string.Format(PasswordRegexFormat,
                                  isUpperCaseRequired ? UpperCaseRequiredRegex : UpperCaseOptionalRegex,
                                  isDigitsRequired ? DigitsRequiredRegex : DigitsOptionalRegex,
                                  isSymbolsRequired ? SymbolsRequiredRegex : SymbolsOptionalRegex,
                      minLength, maxLength));

    #endregion
  }
}
