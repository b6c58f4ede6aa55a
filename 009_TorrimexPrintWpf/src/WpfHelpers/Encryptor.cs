using System;
using System.Security.Cryptography;
using System.Text;

namespace Torrimex.Print.Wpf.WpfHelpers
{
    /// <summary>
    /// Turns a remembered password into what is saved in the settings. Nothing reads a saved
    /// password back, so it is kept one-way: a SHA-256 hash, never the password itself.
    /// </summary>
    public static class Encryptor
    {
        /// <summary>
        /// The Base64 SHA-256 hash of the text's UTF-8 bytes; empty for null or empty text.
        /// </summary>
        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
