using Gs1EpcEncoder.Contract;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Base;

namespace Gs1EpcEncoder.RFID.Grai
{
    /// <summary>
    /// Represents a Grai EPC ID
    /// </summary>
    public class GraiId : Gs1EpcId, IGrai
    {
        /// <summary>
        /// Values are stored as given; this type does no length or digit checks.
        /// </summary>
        private readonly string _companyPrefix;
        private readonly string _assetType;
        private readonly string _serial;

        /// <summary>
        /// Id URI scheme value
        /// </summary>
        public const string Scheme = "grai";

        /// <summary>
        /// Creates a new GraiId instance
        /// </summary>
        public GraiId(string companyPrefix, string assetType, string serial)
        {
            _companyPrefix = companyPrefix;
            _assetType = assetType;
            _serial = serial;
        }

        /// <summary>
        /// Creates a GraiId instance from a URI
        /// </summary>
        /// <param name="epcIdUri"></param>
        /// <returns></returns>
        public static GraiId FromUri(string epcIdUri)
        {
            return FromUri(EpcUri.FromString(epcIdUri));
        }

        /// <summary>
        /// Creates a GraiId instance from a URI
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static GraiId FromUri(EpcUri uri)
        {
            // No scheme or part-count check is made here; fewer than three parts makes the
            // indexing throw.
            var parts = uri.Parts;
            return new GraiId(parts[0], parts[1], parts[2]);
        }

        /// <summary>
        /// Gets the Company Prefix as a string.
        /// </summary>
        public string CompanyPrefix
        {
            get { return _companyPrefix; }
        }

        /// <summary>
        /// Gets the assett type.
        /// </summary>
        public string AssetType
        {
            get { return _assetType; }
        }

        /// <summary>
        /// Gets the serial.
        /// </summary>
        public string Serial
        {
            get { return _serial; }
        }

        /// <summary>
        /// Gets an EpcUri representation of this instance
        /// </summary>
        /// <returns></returns>
        public override EpcUri ToUri()
        {
            // Unlike the tag URI, the ID URI carries no filter, only prefix, asset type and
            // serial.
            return new EpcUri(EpcUriType.Id, Scheme, CompanyPrefix, AssetType, Serial);
        }
    }
}
