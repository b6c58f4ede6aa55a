using System;

namespace Gs1EpcEncoder.RFID.Base
{
    /// <summary>
    /// Argument checks shared by the encoders.
    /// </summary>
    internal static class Assert
    {
        /// <summary>
        /// Throws when the value is null or not exactly the given number of characters long.
        /// </summary>
        public static void LengthIs(string name, string value, int length)
        {
            if (value == null || value.Length != length)
            {
                throw new ArgumentException(string.Format("{0} must be {1} characters long.", name, length), name);
            }
        }
    }
}
