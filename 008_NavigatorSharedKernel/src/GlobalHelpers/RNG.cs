/*
 * Produces cryptographically random keys, either as raw bytes or as Base64 text. The string form
 * encodes the bytes, so keyLength bytes yield 4 × ceil(keyLength/3) characters; for example, 64
 * bytes give 88 characters.
 */
using System;
using System.Security.Cryptography;

namespace Navigator.SharedKernel.GlobalHelpers
{
  public static class RNG
  {
    /// <summary>
    /// Generates a Base64 random key based on provided key length
    /// </summary>
    /// <param name="keyLength"></param>
    /// <returns></returns>
    public static string GenerateRandomCryptographicKey(int keyLength) =>
      Convert.ToBase64String(GenerateRandomCryptographicBytes(keyLength));

    /// <summary>
    /// Generates a byte array random key based on provided key length
    /// </summary>
    /// <param name="keyLength"></param>
    /// <returns></returns>
    public static byte[] GenerateRandomCryptographicBytes(int keyLength)
    {
      var rngProvider = new RNGCryptoServiceProvider();
      // keyLength sets the array size directly, so 0 gives an empty key and a negative value
      // throws when the array is allocated.
      var randomBytes = new byte[keyLength];
      rngProvider.GetBytes(randomBytes);
      return randomBytes;
    }
  }
}
