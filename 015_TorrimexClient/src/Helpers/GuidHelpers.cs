/*
 * Builds a deterministic version 5 UUID: SHA-1 is run over the namespace bytes, with their fields
 * in big-endian order, followed by the input's UTF-8 bytes, and the first 16 hash bytes form the
 * GUID.
 */
using System;

namespace Torrimex.Client.Helpers
{
    public static class GuidHelpers
    {
        public static Guid GenerateUuidV5(Guid namespaceId, string input)
        {
            byte[] namespaceByte = namespaceId.ToByteArray();
            SwapByteOrder(namespaceByte);

            byte[] lowerCaseNameBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hashInput = new byte[namespaceByte.Length + lowerCaseNameBytes.Length];
            namespaceByte.CopyTo(hashInput, 0);
            lowerCaseNameBytes.CopyTo(hashInput, namespaceByte.Length);

            System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
            byte[] hash = sha1.ComputeHash(hashInput);

            // Puts version 5 into the high nibble of byte 6 and the variant bits 10 into the top
            // of byte 8.
            hash[6] = (byte)((hash[6] & 0x0F) | 0x50);
            hash[8] = (byte)((hash[8] & 0x3F) | 0x80);

            byte[] resultBytes = new byte[16];
            Array.Copy(hash, resultBytes, 16);
            SwapByteOrder(resultBytes);

            return new Guid(resultBytes);
        }

        /// <summary>
        /// Converts the first three GUID fields between the little-endian layout .NET uses and
        /// big-endian order; calling it twice restores the input.
        /// </summary>
        private static void SwapByteOrder(byte[] bytes)
        {
            Array.Reverse(bytes, 0, 4); // Swap time_low
            Array.Reverse(bytes, 4, 2); // Swap time_mid
            Array.Reverse(bytes, 6, 2); // Swap time_hi_and_version
        }
    }
}
