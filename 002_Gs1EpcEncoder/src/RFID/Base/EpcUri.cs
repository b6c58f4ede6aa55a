using System;
using System.Linq;

namespace Gs1EpcEncoder.RFID.Base
{
    /// <summary>
    /// An EPC URI: urn:epc:id:scheme:part.part... or urn:epc:tag:scheme:part.part...
    /// Characters the tag standard reserves (" % &amp; / &lt; &gt; ?) are %-escaped in the text form.
    /// </summary>
    public class EpcUri
    {
        private const string UrnPrefix = "urn:epc:";
        private const string EscapedChars = "\"%&/<>?";

        /// <summary>
        /// Creates an EPC URI from its type, scheme and (unescaped) parts
        /// </summary>
        public EpcUri(EpcUriType type, string scheme, params string[] parts)
        {
            Type = type;
            Scheme = scheme;
            Parts = parts;
        }

        /// <summary>
        /// Gets the URI type (id or tag)
        /// </summary>
        public EpcUriType Type { get; }

        /// <summary>
        /// Gets the scheme, e.g. grai-96
        /// </summary>
        public string Scheme { get; }

        /// <summary>
        /// Gets the dot-separated parts, unescaped
        /// </summary>
        public string[] Parts { get; }

        /// <summary>
        /// Parses EPC URI text; throws FormatException when it is no urn:epc:id or urn:epc:tag URI.
        /// </summary>
        public static EpcUri FromString(string uri)
        {
            if (uri == null || !uri.StartsWith(UrnPrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new FormatException("Not an EPC URI: " + uri);
            }
            var fields = uri.Substring(UrnPrefix.Length).Split(new[] { ':' }, 3);
            var type = fields[0].ToLowerInvariant() == "tag" ? EpcUriType.Tag
                : fields[0].ToLowerInvariant() == "id" ? EpcUriType.Id
                : EpcUriType.Unknown;
            if (fields.Length != 3 || fields[1].Length == 0 || type == EpcUriType.Unknown)
            {
                throw new FormatException("Not an EPC id or tag URI: " + uri);
            }
            var parts = fields[2].Split('.').Select(Uri.UnescapeDataString).ToArray();
            return new EpcUri(type, fields[1], parts);
        }

        /// <summary>
        /// Gets the URI text, with reserved characters escaped
        /// </summary>
        public override string ToString()
        {
            var type = Type == EpcUriType.Tag ? "tag" : "id";
            return UrnPrefix + type + ":" + Scheme + ":" + string.Join(".", Parts.Select(Escape));
        }

        private static string Escape(string part)
        {
            return string.Concat(part.Select(c => EscapedChars.IndexOf(c) >= 0 ? "%" + ((int)c).ToString("X2") : c.ToString()));
        }
    }
}
