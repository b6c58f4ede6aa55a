using System;
using System.Linq;
using Gs1EpcEncoder.Barcode;
using Gs1EpcEncoder.Contract;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Base;

namespace Gs1EpcEncoder.RFID.Grai
{
    /// <summary>
    /// Base of all concrete Grai implementations
    /// </summary>
    public abstract class GraiTag : Gs1EpcTag, IGrai
    {
        #region Fields

        private readonly string _scheme;
        private readonly string _companyPrefix;
        private readonly string _assetType;
        private readonly string _serial;
        private readonly byte _filter;
        private readonly byte _partition;
        private readonly string _key;
        /// <summary>
        /// GS1 Application Identifier for GRAI, placed ahead of the key in barcodes.
        /// </summary>
        private const string _ai = "8003";

        #endregion

        #region Constructors
        
        /// <summary>
        /// Constructor for Grai tags.
        /// </summary>
        protected GraiTag(string scheme, GraiFilter filter, byte partition, string companyPrefix, string assetType, string serial)
        {
            _scheme = scheme;
            _filter = (byte) filter;
            _partition = partition;
            _companyPrefix = companyPrefix;
            _assetType = assetType;
            _serial = serial;
            // The key reads the prefix and asset type properties, so those fields must be assigned
            // before this call.
            _key = ConstructKey();
            ValidateComponents();
        }

        /// <summary>
        /// Constructor for Grai tags
        /// </summary>
        protected GraiTag(string scheme, GraiFilter filter, string companyPrefix, string assetType, string serial)
        {
            _scheme = scheme;
            _filter = (byte) filter;
            // Throws FormatException for a prefix length outside 6 to 12, before the remaining
            // fields are assigned.
            _partition = CalculatePartition(companyPrefix);
            _companyPrefix = companyPrefix;
            _assetType = assetType;
            _serial = serial;
            _key = ConstructKey();
            ValidateComponents();
        }

        /// <summary>
        /// Asserts that the length of the various components of this EPC will
        /// not result in overflow.
        /// </summary>
        private void ValidateComponents()
        {
            // Prefix and asset type share a fixed 12 digits, e.g. a 7-digit prefix leaves a
            // 5-digit asset type.
            if ((CompanyPrefix.Length + AssetType.Length) != 12)
            {
                throw new InvalidOperationException("Company Prefix + Asset Type must be 12 digits");
            }
        }

        private string ConstructKey()
        {
            // The leading zero pads the 12 digits to 13 before the check digit, giving a 14-digit
            // key. For example, prefix 1234567 and asset type 89012 give 0123456789012, check
            // digit 8, key 01234567890128.
            string ret = "0" + CompanyPrefix + AssetType;
            ret += Gs1Barcode.CalculateCheckDigit(ret).ToString();
            return ret;
        }
        #endregion

		/// <summary>
		/// The row index is the partition value. Each row splits 44 bits and 12 digits between
		/// prefix and asset type. C# has no octal literals, so 040 is decimal 40.
		/// </summary>
		internal static InternalEngine.Partition[] PartitionTable = {
			new InternalEngine.Partition{Bits1 = 040, Digits1 = 12, Bits2 = 4, Digits2 = 0},
			new InternalEngine.Partition{Bits1 = 037, Digits1 = 11, Bits2 = 7, Digits2 = 1},
			new InternalEngine.Partition{Bits1 = 034, Digits1 = 10, Bits2 = 10, Digits2 = 2},
			new InternalEngine.Partition{Bits1 = 030, Digits1 = 9, Bits2 = 14, Digits2 = 3},
			new InternalEngine.Partition{Bits1 = 027, Digits1 = 8, Bits2 = 17, Digits2 = 4},
			new InternalEngine.Partition{Bits1 = 024, Digits1 = 7, Bits2 = 20, Digits2 = 5},
			new InternalEngine.Partition{Bits1 = 020, Digits1 = 6, Bits2 = 24, Digits2 = 6}
		};

        #region Properties

        /// <summary>
        /// Gets Partition.
        /// </summary>
        public byte Partition
        {
            get { return _partition; }
        }

        /// <summary>
        /// Gets Filter.
        /// </summary>
        public byte Filter
        {
            get { return _filter; }
        }


#region IGrai Members

        /// <summary>
        /// Gets GRAI Company Prefix - from EPC
        /// </summary>
        /// <returns></returns>
        public string CompanyPrefix
        {
            get
            {
                return _companyPrefix;
            }
        }

        /// <summary>
        /// Gets Serial - from EPC
        /// </summary>
        /// <returns></returns>
        public string Serial
        {
            get
            {
                return _serial;
            }
        }

        /// <summary>
        /// Gets GRAI Asset Type - from EPC
        /// </summary>
        /// <returns></returns>
        public string AssetType
        {
            get
            {
                return _assetType;
            }
        }


        /// <summary>
        /// Gets Barcode for this GRAI component
        /// </summary>
        /// <returns></returns>
        public string GetBarcode(bool includeSerial = true)
        {
		    // AI, 14-digit key and serial are joined with no separators; without the serial only
		    // AI plus key is returned.
		    return _ai + _key + (includeSerial ? _serial : string.Empty);
        }

        /// <summary>
        /// Gets the Key (Company Prefix + Asset type + Check digit) as defined by GS1
        /// </summary>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Get the GS1 Application Identitier for GRAI in this case the fixed value 8003
        /// </summary>
        public string AI
        {
            get
            {
                return _ai;
            }
        }

#endregion
        #endregion

        #region Interface

      
        /// <summary>
        /// Convert the Grai to a Gs1 Epc Id
        /// </summary>
        /// <returns></returns>
        public GraiId ToGraiId()
        {
            // Filter and partition are dropped, since the ID form has no place for them.
            return new GraiId(CompanyPrefix, AssetType, Serial);
        }

        /// <summary>
        /// Gets an EpcUri representation of this instance
        /// </summary>
        /// <returns></returns>
        public override EpcUri ToUri()
        {
            // Filter comes first in the tag URI, matching the order FromUri reads the parts.
            return new EpcUri(EpcUriType.Tag, _scheme, Filter.ToString(), CompanyPrefix, AssetType, Serial);
        }

        #endregion

        /// <summary>
        /// The partition is 12 minus the prefix length, e.g. a 7-digit prefix gives 5. Lengths
        /// outside 6 to 12 throw.
        /// </summary>
        protected static byte CalculatePartition(string companyPrefix)
        {
            byte ret = 0;
            switch (companyPrefix.Length)
            {
                case 12:
                    ret = 0;
                    break;

                case 11:
                    ret = 1;
                    break;

                case 10:
                    ret = 2;
                    break;

                case 9:
                    ret = 3;
                    break;

                case 8:
                    ret = 4;
                    break;

                case 7:
                    ret = 5;
                    break;

                case 6:
                    ret = 6;
                    break;

                default:
                    throw new FormatException("CompanyPrefix has invalid length.");
            }
            return ret;
        }
    }
}
