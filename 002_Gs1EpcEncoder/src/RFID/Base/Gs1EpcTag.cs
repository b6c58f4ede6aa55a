using System;
using System.Collections;

namespace Gs1EpcEncoder.RFID.Base
{
    /// <summary>
    /// Base of all GS1 EPC tag encodings (binary, hex and urn:epc:tag forms)
    /// </summary>
    public abstract class Gs1EpcTag
    {
        /// <summary>
        /// The hex text the tag was decoded from; null when the tag was built from components or bits.
        /// </summary>
        protected string _epc;

        /// <summary>
        /// Gets a binary representation of this EPC
        /// </summary>
        public abstract BitArray ToBitArray();

        /// <summary>
        /// Gets an EpcUri representation of this instance
        /// </summary>
        public abstract EpcUri ToUri();

        /// <summary>
        /// Gets the EPC as hex text: the text it was decoded from, or else its bits, 4 to a digit.
        /// </summary>
        public string ToHex()
        {
            return _epc ?? InternalEngine.BitArrayToHexString(ToBitArray());
        }

        /// <summary>
        /// Throws FormatException unless the URI is a tag URI of the scheme with the given number of parts.
        /// </summary>
        protected static void ValidateUri(EpcUri uri, string scheme, int partCount)
        {
            if (uri.Type != EpcUriType.Tag || !string.Equals(uri.Scheme, scheme, StringComparison.OrdinalIgnoreCase))
            {
                throw new FormatException(string.Format("Expected an EPC tag URI of scheme {0}: {1}", scheme, uri));
            }
            if (uri.Parts.Length != partCount)
            {
                throw new FormatException(string.Format("Expected {0} parts in {1}", partCount, uri));
            }
        }
    }
}
