using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gs1EpcEncoder.Enum;
using Newtonsoft.Json;
using File = System.IO.File;

namespace Gs1EpcEncoder.Barcode
{
    // Ref. GS1 General Specifications 
    // https://www.gs1.org/services/barcodes-epcis-and-applications

    public static class Gtin
    {
        /// <summary>
        /// Generates raw barcode string of the specified format
        /// </summary>
        /// <param name="companyPrefix">assigned to a licensee by GS1 Member Organisation</param>
        /// <param name="itemReference">idenfytying numberLicensee assigns to a specific product</param>
        /// <param name="gtinType">Target GTIN level</param>
        /// <param name="indicator">Indicator digit for GTIN-14 only, default 0</param>
        /// <param name="withCheckDigit">with or without check digit appended at the end of the barcode</param>
        /// <returns></returns>
        public static string GetBarcode(string companyPrefix, string itemReference, GtinType gtinType, string indicator =null, bool withCheckDigit = true)
        {
            bool isValidInput = false;
            int trimTo = 0;
            string code = companyPrefix + itemReference;
            string biPart = "";

            switch (gtinType)
            {
                case GtinType.GTIN_8:
                    trimTo = 7;
                    // Input longer than the payload width is rejected, and the method then returns
                    // an empty string instead of truncating.
                    isValidInput = code.Length <= trimTo;
                    // Short input is zero-filled on the left to the fixed payload width, which is
                    // the GTIN length minus the check digit.
                    biPart = code.PadLeft(trimTo, '0');
                    break;

                case GtinType.GTIN_12:
                    trimTo = 11;
                    isValidInput = code.Length <= trimTo;
                    biPart = code.PadLeft(trimTo, '0');
                    break;

                case GtinType.GTIN_13:
                    trimTo = 12;
                    isValidInput = code.Length <= trimTo;
                    biPart = code.PadLeft(trimTo, '0');
                    break;

                case GtinType.GTIN_14:
                    trimTo = 13;
                    isValidInput = code.Length <= trimTo - 1;
                    // GTIN-14 keeps one position for the indicator, so the payload is padded to 12
                    // digits, not 13. For example, "0614141" + "12345" with indicator "1" gives
                    // "1061414112345" before the check digit.
                    biPart = code.PadLeft(trimTo-1, '0');
                    // Only the first character of the indicator is used. A null or empty indicator
                    // becomes "0".
                    biPart = (string.IsNullOrEmpty(indicator)? "0": indicator.Substring(0,1)) + biPart;
                    break;
            }

            // An unknown gtinType leaves isValidInput false, so the result is an empty string.
            if (isValidInput)
            {
                string checkDigit = withCheckDigit? Gs1Barcode.CalculateCheckDigit(biPart).ToString(): string.Empty;
                return biPart + checkDigit;
            }
            return "";
        }


        public static bool IsValidGtinBarcode(string barcode, bool ignoreCheckDigit = false)
        {
            // Length is checked before content, so only 8, 12, 13 or 14 characters reach the digit
            // test.
            if (!IsStandardGtinLength(barcode.Length))
            {
                return false;
            }

            if (string.IsNullOrEmpty(barcode) || !barcode.All(c => c >= '0' && c <= '9'))
            {
                return false;
            }

            return ignoreCheckDigit || HasValidCheckDigit(barcode);
        }

        private static bool IsStandardGtinLength(int len)
        {
            return len == 14 || len == 13 || len == 12 || len == 8;
        }

        /// <summary>
        /// Parses barcode to determine GTIN type of barcode.
        /// Requires valid GS1-algorithm checksum.
        /// </summary>
        /// <param name="barcode"></param>
        /// <param name="stripLeadingZeros"></param>
        /// <returns>GtinType</returns>
        public static GtinType GetBarcodeType(string barcode, bool stripLeadingZeros = true)
        {
            // With stripping on, "00012345670" is judged by its 8 significant digits, so
            // zero-padded codes report their shorter type.
            string testBarcode = stripLeadingZeros ? barcode?.TrimStart('0') : barcode;

            // Fewer than 7 characters after stripping cannot hold a GTIN-8 payload.
            if (string.IsNullOrEmpty(testBarcode) || testBarcode.Length < 7 || !testBarcode.All(c => c >= '0' && c <= '9'))
            {
                return GtinType.Unknown;
            }

            int checkDigit = int.Parse(string.Format("{0}", testBarcode.Last()));
            int expectedCheckDigit = Gs1Barcode.CalculateCheckDigit(testBarcode.Substring(0, testBarcode.Length - 1));
            if (expectedCheckDigit != checkDigit)
            {
                return GtinType.InvalidCheckDigit;
            }
            
            // This is the length without the check digit, so 7 maps to GTIN-8 and 13 maps to
            // GTIN-14.
            int barcodeLen = testBarcode.Length - 1;
            GtinType type = GtinType.Unknown;
            switch (barcodeLen)
            {
                case 7:
                    type = GtinType.GTIN_8;
                    break;
                case 11:
                    type = GtinType.GTIN_12;
                    break;
                case 12:
                    type = GtinType.GTIN_13;
                    break;
                case 13:
                    type = GtinType.GTIN_14;
                    break;
            }
           
            return type;
        }

        private static Stream LoadGcpFile()
        {
            // The resource name must match the embedded file's namespace-qualified name. Otherwise
            // the stream is null and reading it fails.
            Stream embeddedJson = System.Reflection.Assembly.GetAssembly(typeof(Gtin)).GetManifestResourceStream("Gs1EpcEncoder.Resources.gcpprefixformatlist.json");
            return embeddedJson;
        }

        private static string[] _internalCompanyPrefixes = new[]
        {
            "2200001", 
            "200000",
            "200001",
            "200002",
            "2200002",
            "200003",
            "200004",
            "200005",
            "200006",
            "200007",
            "200008",
            "2200003",
            "200009",
            "2200004",
            "2200005",
            "2200006",
            "2200007",
            "2200008",
            "200010",
            "200011",
            "200012",
            "200013",
            "200014",
            "200015",
            "200016",
            "200017",
            "200018",
            "200019",
            "200020",
            "200021",
            "200022",
            "200023",
            "200024",
        };

        private static void MergeInternalBarcodes(Dictionary<string, int> gcpDict)
        {
            foreach (var ibPrefix in _internalCompanyPrefixes)
            {
                // Written after the file is parsed, so these entries override any file entry with
                // the same key. Each maps to its own length, making the whole string the company
                // prefix.
                gcpDict[ibPrefix] = ibPrefix.Length;
            }
        }

        public static Dictionary<string, int> ParseGcpFile(Stream gcpfile = null)
        {
            // When no stream is passed, the bundled prefix list is used.
            gcpfile = gcpfile ?? LoadGcpFile();

            string jsonString;
            using (StreamReader sr = new StreamReader(gcpfile))
            {
                jsonString = sr.ReadToEnd();
            }

            // Populates dictionary from text file with company prefix as key, Prefix length as value
            //
            // Only partial json tags, like "prefix" and "gcpLength" are expected to be present in the manifest file
            // From elements of 
            /*
               "gs1prefixes": [
                    {
                        "prefix": "0611779", 
                        "gcpLength": 7, 
                        "needs_review": false
                    },
                    {
                        "prefix": "0611781", 
                        "gcpLength": 7, 
                        "needs_review": false
                    },
                ....
            */
            Dictionary<string, int> gcpMap = new Dictionary<string, int>();
            using (StringReader sr = new StringReader(jsonString))
            using (var jreader = new JsonTextReader(sr))
            {
                string prefix = null;
                while (jreader.Read())
                {
                    if (jreader.TokenType == JsonToken.PropertyName)
                    {
                        string tag = (string) jreader.Value;
                        if (tag == "prefix")
                        {
                            // Advances to the value token that follows the property name.
                            jreader.Read();
                            prefix = (string) jreader.Value;
                        }
                        else if (tag == "gcpLength")
                        {
                            // A "gcpLength" counts only after a "prefix" has been seen. Resetting
                            // prefix afterwards pairs each prefix with at most one length. A
                            // repeated prefix keeps the last length read.
                            if (prefix != null)
                            {
                                jreader.Read();
                                // Json.NET reports integer tokens as long, so the value must be
                                // unboxed as long before narrowing to int.
                                int len = (int) (long) jreader.Value;
                                gcpMap[prefix] = len;
                                prefix = null;
                            }
                        }
                    }
                }
            }
            MergeInternalBarcodes(gcpMap);
            return gcpMap;
        }

        /// <summary>
        /// Finds relevant GCP prefix length.
        /// Used to decipher embedded GCP.
        /// </summary>
        /// <param name="gcpMap">reference GCP file</param>
        /// <param name="barcode">barcode</param>
        /// <returns></returns>
        public static int GetCompanyPrefixLength(string barcode, Dictionary<string, int> gcpMap = null)
        {
            // Parses the whole embedded file on every call without a map. Callers doing many
            // lookups should pass a map they parsed once.
            gcpMap = gcpMap ?? ParseGcpFile();

            // The check digit is never part of a prefix, so at most 12 leading characters are
            // considered.
            var maxLen = Math.Min(12, barcode.Length-1);

            // find which company prefix is the basis for barcodee
            // Start from 12 digits and work our way backwards to account for implicit leading zeroes.
            for (int i = maxLen; i >= 0; i--)
            {
                string prefix = barcode.Substring(0, i);
                if (gcpMap.ContainsKey(prefix))
                {
                    return gcpMap[prefix];
                }
            }
            // -1 means no prefix in the map matched. It is distinct from a mapped length of 0.
            return -1;
        }

        /// <summary>
        /// Extracts company prefix and item reference from barcode string
        /// </summary>
        /// <param name="barcode">barcode</param>
        /// <param name="companyPrefix"></param>
        /// <param name="itemRef"></param>
        /// <param name="gcpMap">Mapping of company prefix and company prefix length. Generated from GCP file</param>
        /// <param name="ignoreCheckDigit">Ignore check digit</param>
        /// <returns></returns>
        public static bool GetGtinComponents(string barcode, out string companyPrefix, out string itemRef, Dictionary<string, int> gcpMap = null, bool ignoreCheckDigit = false)
        {
            companyPrefix = string.Empty;
            itemRef = string.Empty;

            if (!IsValidGtinBarcode(barcode, ignoreCheckDigit))
            {
                return false;
            }

            // Pad MTIN-8 to GTIN-13
            // Strip outer indicator digit from GTIN-14
            // No op for everything else
            string barcode13 = "";
            // Normalises every length to 13 characters: the leading indicator of a GTIN-14 is
            // dropped, and 8 or 12 digits are zero-padded on the left.
            if (barcode.Length == 14)
            {
                barcode13 = barcode.Substring(1);
            }
            else if (barcode.Length < 13)
            {
                barcode13 = barcode.PadLeft(13, '0');
            }
            else
            {
                barcode13 = barcode;
            }

            int cmLen = GetCompanyPrefixLength(barcode13, gcpMap);

            // Strip check digit
            string code = barcode13.Substring(0, barcode13.Length - 1);
            if (cmLen <= 0)
            {
                // GCP lookup not successful, determine GCP prefix length through internal logic.
                // Should only apply to ISBN-13, number ranges 978/979
                if (barcode13.StartsWith("978") || barcode13.StartsWith("979"))
                {
                    cmLen = GetIsbnCompanyPrefixLength(barcode13);
                }
            }

            // A prefix length of 0 or 1, or a failed lookup, gives no split, and the outputs stay
            // empty.
            if (cmLen > 1)
            {
                companyPrefix = code.Substring(0, cmLen);
                itemRef = code.Substring(cmLen);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Values are powers of two so several corrections can be combined in one result.
        /// </summary>
        [Flags]
        public enum BarcodeModification
        {
            None = 0,
            CheckDigitAppended = 1,
            Truncated = 2, 
            OneSignificantZeroPrepended = 4,
            TwoSignificantZeroesPrepended = 8,
            ThreeSignificantZeroesPrepended = 16
        }

        public class GtinAnalysisResult
        {
            public string CompanyPrefix { get; set; }

            public string ItemReference { get; set; }

            /// <summary>
            /// Modified barcode will contain:
            ///  - prepended zeroes
            ///  - truncated barcode
            ///  - appended check digits
            /// </summary>
            private string _outputBarcode;
            public string OutputBarcode
            {
                get { return _outputBarcode; }
                set
                {
                    _outputBarcode = value;
                    if (!string.IsNullOrEmpty(_outputBarcode))
                    {
                        // Setting OutputBarcode recomputes HasValidCheckDigit. This overwrites the
                        // value GetGtinComponents set, so a later explicit assignment is needed to
                        // change it.
                        HasValidCheckDigit = Gtin.HasValidCheckDigit(_outputBarcode);
                    }
                }
            }

            public bool IsParsingSuccessful { get; set; }

            public bool HasValidCheckDigit { get; set; }

            public bool WithRestrictedPrefix { get; set; }

            public BarcodeModification BarcodeModification { get; set; }


            public int DetectedGcpPrefixLength { get; set; }

            /// <summary>
            /// Show GTIN level(s) detected from input barcode.
            /// By design, single GTIN level is detected from barcode with valid checksum
            /// </summary>
            public GtinType DetectedGtinType { get; set; }

            /// <summary>
            /// Pad DetectedGtinType to standard GTIN
            /// </summary>
            public GtinType PaddedAsGtinType { get; set; }

            public GtinAnalysisResult()
            {
            }
        }
       
        /// <summary>
        /// Extracts company prefix and item reference from barcode string
        /// </summary>
        /// <param name="barcode">barcode</param>
        /// <param name="gcpMap">Mapping of company prefix and company prefix length. Generated from GCP file</param>
        /// <param name="requireValidCheckDigit">Requires check digit</param>
        /// <returns></returns>
        public static GtinAnalysisResult GetGtinComponents(string barcode, Dictionary<string, int> gcpMap = null, bool requireValidCheckDigit = true)
        {
            // Both operands are evaluated, so the check digit is computed even when it is not
            // required.
            if (!HasValidCheckDigit(barcode) & requireValidCheckDigit)
            {
                return new GtinAnalysisResult() { IsParsingSuccessful = false, HasValidCheckDigit = false };
            }

            GtinAnalysisResult result = new GtinAnalysisResult() { IsParsingSuccessful = false };

            // Pad MTIN-8 to GTIN-13
            // Strip outer indicator digit from GTIN-14
            // No op for everything else
            string barcode13 = barcode.ToGtin13();

            int cmLen = GetCompanyPrefixLength(barcode13, gcpMap);

            // Strip check digit
            string code = barcode13.Substring(0, barcode13.Length - 1);

            result.DetectedGcpPrefixLength = cmLen;
            // Only a mapped length of exactly 0 marks a restricted prefix. A failed lookup (-1)
            // does not.
            if (result.DetectedGcpPrefixLength == 0)
            {
                // Restricted prefix -  zero company prefix
                // Cannot be assigned to any legal entity and must not be encoded in any GTIN
                result.WithRestrictedPrefix = true;
            }

            if (cmLen <= 0)
            {
                // GCP lookup not successful, determine GCP prefix length through internal logic.
                // Should only apply to ISBN-13, number ranges 978/979 
                if (barcode13.StartsWith("978") || barcode13.StartsWith("979"))
                {
                    cmLen = GetIsbnCompanyPrefixLength(barcode13);
                }
            }

            // Length 12 would leave a single digit as the item reference, so these codes are split
            // at 8 digits instead. For example, 12 code digits become an 8-digit prefix and a
            // 4-digit item reference.
            if (cmLen == 12)
            {
                // Restricted prefix 000-009
                // Based on company prefix length for all GTINs
                // According to the standards this usage is only allowed for very small companies that have no internal way to allocate numbers.
                result.CompanyPrefix = code.Substring(0, 8);
                result.ItemReference = code.Substring(8);
                result.IsParsingSuccessful = true;
                return result;
            }

            // Returned without a prefix when neither the map nor the ISBN ranges gave a usable
            // length.
            if (cmLen > 1)
            {
                result.CompanyPrefix = code.Substring(0, cmLen);
                result.ItemReference = code.Substring(cmLen);
                result.IsParsingSuccessful = true;
                return result;
            }

            return result;
        }



        /// <summary>
        /// Autocorrect most common barcode errors resulting into valid GTIN barcodes
        /// </summary>
        /// <param name="barcode">input barcode from scanner or user</param>
        /// <param name="gcpMap">company prefix file - can be null if not needed, ie. case barcode already a valid GTIN</param>
        /// <returns></returns>
        public static GtinAnalysisResult AutoCorrectBarcode(string barcode, Dictionary<string, int> gcpMap = null)
        {
            bool hasValidBarcodeLength = IsValidGtinBarcode(barcode, false);
            bool hasValidCheckDigit = HasValidCheckDigit(barcode);
            // Number of zeros before the first non-zero character.
            int leadingZeroCount = barcode.TakeWhile(c => c =='0').Count();
            int barcodeLen = barcode.Length; 
            // Holds the length from the first non-zero digit onward. For example, "000012345678"
            // gives 4 leading zeros and 8 here.
            int significantDigitCount = barcodeLen - leadingZeroCount;
            // Analysis below runs without requiring a valid check digit, because many branches
            // build the check digit themselves.
            bool requireValidCheckDigitForAnalysis = false;

            // Implicit GTIN-8 - without leading zeros
            if (barcodeLen == 7)
            {
                barcode = barcode.AddCheckDigit();

                var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res1.OutputBarcode = barcode;
                res1.BarcodeModification = BarcodeModification.CheckDigitAppended;
                res1.DetectedGtinType = GtinType.GTIN_8;
                res1.PaddedAsGtinType = GtinType.None;
                return res1;
            }

            // Idetify GTIN-8 coded as GTIN-12
            if (leadingZeroCount == 5 && significantDigitCount == 8)
            {
                var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                // A mapped length of 12 marks the restricted small-company ranges, where GTIN-8
                // and GTIN-12 cannot be told apart. The input is then kept unchanged.
                if (res1.DetectedGcpPrefixLength == 12)
                {
                    // GTIN-8 coded as GTIN-12
                    // Without having access to bank of MTIN-8 prefixes, it cannot be definitively isolated from restricted GTIN-12 prefixes
                    // "000" to "099" - based on corresponding GTIN-12 company prefixes
                    // With access to bank of MTIN-8, further steps could be done to correct leading zeroes.

                    res1.OutputBarcode = barcode;
                    res1.DetectedGtinType = GtinType.GTIN_8;
                    res1.PaddedAsGtinType = GtinType.GTIN_13;
                    return res1;
                }

                // Appending a check digit and dropping the first leading zero keeps the length. 12
                // characters become 13, then 12 again.
                barcode = barcode.AddCheckDigit().Substring(1);

                res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res1.OutputBarcode = barcode;
                res1.BarcodeModification = BarcodeModification.CheckDigitAppended | BarcodeModification.Truncated;
                res1.DetectedGtinType = GtinType.GTIN_12;
                res1.PaddedAsGtinType = GtinType.GTIN_13;
                return res1;
            }

            // Case - GTIN-8 coded as UPC-A
            if (leadingZeroCount == 4 && significantDigitCount == 9)
            {
                var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res1.OutputBarcode = barcode;
                res1.DetectedGtinType = GtinType.GTIN_12;
                res1.PaddedAsGtinType = GtinType.GTIN_13;
                return res1;
            }

            // Case - GTIN-8 coded as GTIN-14
            if (barcodeLen == 14)
            {
                // hasValidBarcodeLength also requires a valid check digit, because
                // IsValidGtinBarcode is called with checking on.
                if (hasValidBarcodeLength)
                {
                    if (leadingZeroCount == 3 || leadingZeroCount == 4)
                    {
                        var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                        res1.OutputBarcode = barcode;
                        res1.DetectedGtinType = GtinType.GTIN_12 ;
                        res1.PaddedAsGtinType = GtinType.GTIN_14;
                        return res1;
                    }
                }

                if (leadingZeroCount == 0)
                {
                    // Remove indicator digit
                    barcode =  barcode.Substring(1);

                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.BarcodeModification = BarcodeModification.Truncated;
                    res1.DetectedGtinType = GtinType.GTIN_14;
                    res1.PaddedAsGtinType = GtinType.None;
                    // Reports the validity of the original 14-digit input, not of the shortened
                    // code.
                    res1.HasValidCheckDigit = hasValidBarcodeLength;
                    return res1;
                }
                
                // Pairs of leading zeros and remaining length that all total 14 characters.
                if (significantDigitCount == 7 && leadingZeroCount == 7 
                    || (significantDigitCount == 10 && leadingZeroCount == 4) 
                    || (significantDigitCount == 9 && leadingZeroCount == 5)
                    || (significantDigitCount == 11 && leadingZeroCount == 3))
                {
                    if (hasValidCheckDigit)
                    {
                        // Case - GTIN-12 coded as GTIN-14
                        // Case - GTIN-12 coded as GTIN-12
                        var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                        res1.OutputBarcode = barcode;
                        res1.DetectedGtinType = GtinType.GTIN_12;
                        res1.PaddedAsGtinType = GtinType.GTIN_14;
                        res1.BarcodeModification = BarcodeModification.None;
                        return res1;
                    }
                    else
                    {
                        // Case GTIN-8 coded as GTIN-12 coded as GTIN-14
                        // Remove indicator digit, remove GTIN-12 leading zero, append check digit
                        // without access to GTIN-8 database, GTIN-12 and GTIN-8 remains indistinguisable, hence multiple potential detected GtinTypes
                        // Correct padding will yield GTIN-14 - but within the same packaging level

                        barcode = barcode.AddCheckDigit().Substring(1);

                        var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                        res1.OutputBarcode = barcode;
                        res1.DetectedGtinType = GtinType.GTIN_8 | GtinType.GTIN_12;
                        res1.PaddedAsGtinType = GtinType.GTIN_14;
                        res1.BarcodeModification = BarcodeModification.CheckDigitAppended | BarcodeModification.Truncated;
                        return res1;
                    }
                }

                // Generic case - valid check sum, no additional check digit needed
                var res2 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res2.OutputBarcode = barcode;
                // As above, a mapped length of 12 cannot be told apart from GTIN-8.
                if (res2.DetectedGcpPrefixLength == 12)
                {
                    // GTIN-12 indistinguisable from GTIN-8 in the scenario of restricted 000-099 prefixes of GTIN-12
                    res2.DetectedGtinType = GtinType.GTIN_8;
                }
                else
                {
                    res2.DetectedGtinType = GtinType.GTIN_12 | GtinType.GTIN_13;
                }
                res2.PaddedAsGtinType = GtinType.GTIN_14;
                return res2;
            }
            
            // Case - GTIN-13 coded as GTIN-12
            if (leadingZeroCount == 3 && barcodeLen == 12)
            {
                var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res1.OutputBarcode = barcode;
                res1.DetectedGtinType = GtinType.GTIN_12;
                res1.PaddedAsGtinType = GtinType.None;
                return res1;
            }

            // Case - GTIN-13 coded and truncated as GTIN-12 
            if (leadingZeroCount == 3 && barcodeLen == 11)
            {
                barcode = barcode.AddCheckDigit();
                var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res1.OutputBarcode = barcode;
                res1.BarcodeModification = BarcodeModification.CheckDigitAppended;
                res1.DetectedGtinType = GtinType.GTIN_12;
                res1.PaddedAsGtinType = GtinType.None;
                return res1;
            }


            // Case - GTIN-13 coded and truncated as GTIN-12 (non-standard)
            if (barcode.Length == 13 && leadingZeroCount == 2)
            {
                if (hasValidBarcodeLength)
                {
                    // Case - GTIN-12 coded as GTIN-13
                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.DetectedGtinType = GtinType.GTIN_12;
                    res1.PaddedAsGtinType = GtinType.GTIN_13;
                    return res1;
                }

                barcode = barcode.AddCheckDigit().Substring(1);

                var res2 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res2.OutputBarcode = barcode;
                res2.BarcodeModification = BarcodeModification.CheckDigitAppended | BarcodeModification.Truncated;
                res2.DetectedGtinType = GtinType.GTIN_12 ;
                res2.PaddedAsGtinType = GtinType.GTIN_13;
                return res2;
            }

            // Case - GTIN-13 coded as GTIN-8
            if (leadingZeroCount == 6)
            {
                var tryBarcode = barcode.AddCheckDigit();

                // This is the only analysis here that demands a valid check digit. The digit was
                // just appended, so the check applies to the extended code.
                var res1 = GetGtinComponents(tryBarcode, gcpMap, true);
                // Reported padded to 13 characters, while the analysis used the unpadded code.
                res1.OutputBarcode = tryBarcode.ToGtin13();
                res1.BarcodeModification = BarcodeModification.CheckDigitAppended;
                res1.DetectedGtinType = GtinType.GTIN_8;
                res1.PaddedAsGtinType = GtinType.GTIN_13;
                return res1;
            }

            // Case - GTIN-12 coded as GTIN-8
            if (barcodeLen == 8)
            {
                // Only the first three characters are checked. A match returns an empty result
                // with just WithRestrictedPrefix set.
                if (StartsWithRestrictedPrefix(barcode))
                {
                    // Prefix such as "977" and "978" denote GTIN-8, such as ISSN-8 and ISBN-8
                    return new GtinAnalysisResult() { WithRestrictedPrefix = true };
                }

                var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                if (res1.DetectedGcpPrefixLength == 12)
                {
                    // GTIN-8 indistinguisable from GTIN-12 in the scenario of restricted GTIN-12 prefixes of 000-099
                    // Received as GTIN-8, presume GTIN-8
                    res1.OutputBarcode = barcode;
                    res1.DetectedGtinType = GtinType.GTIN_8;
                    res1.PaddedAsGtinType = GtinType.None;
                    return res1;
                }

                // Three zeros plus 8 digits plus a check digit give 12 characters.
                barcode = "000" + barcode.AddCheckDigit();
                res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res1.OutputBarcode = barcode;
                res1.BarcodeModification = BarcodeModification.CheckDigitAppended | BarcodeModification.ThreeSignificantZeroesPrepended;
                res1.DetectedGtinType = GtinType.GTIN_12;
                res1.PaddedAsGtinType = GtinType.None;
                return res1;
            }

            // Case - GTIN-13 withholding 3 leading zeroes
            // e.g. ISBN-13, ISSN-13
            if (barcodeLen == 13 && leadingZeroCount == 3)
            {
                // A failed length test here means the 13 digits do not carry a valid check digit.
                // They are treated as a 12-digit payload with one extra zero in front.
                if (!hasValidBarcodeLength)
                {
                    // Case - leading zero before valid 12-digit barcode
                    barcode = barcode.AddCheckDigit().Substring(1);

                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.BarcodeModification = BarcodeModification.CheckDigitAppended | BarcodeModification.Truncated;
                    res1.DetectedGtinType = GtinType.GTIN_12;
                    res1.PaddedAsGtinType = GtinType.GTIN_13;
                    return res1;
                }
                else
                {                    
                    // Generic case, valid 13-digit check sum
                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.BarcodeModification = BarcodeModification.None;
                    res1.DetectedGtinType = GtinType.GTIN_12;
                    res1.PaddedAsGtinType = GtinType.GTIN_13;
                    return res1;
                }
            }


            // Case - GTIN-13 coded as GTIN-12 with no leading zeros, 9 significant digits
            // Usually caused by OCR software
            if (barcodeLen == 9)
            {
                // Padded to 12 characters with no check digit appended. The last received digit is
                // taken as the check digit.
                barcode = "000" + barcode;

                var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res1.OutputBarcode = barcode;
                res1.BarcodeModification = BarcodeModification.ThreeSignificantZeroesPrepended;
                res1.DetectedGtinType = GtinType.GTIN_12;
                res1.PaddedAsGtinType = GtinType.None;
                return res1;
            }

            // Case - GTIN-13 coded as GTIN-12 with no leading zeros, 10 significant digits
            // Usually caused by OCR software
            if (barcodeLen == 10)
            {
                barcode = "00" + barcode;

                var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res1.OutputBarcode = barcode;
                res1.BarcodeModification = BarcodeModification.TwoSignificantZeroesPrepended;
                res1.DetectedGtinType = GtinType.GTIN_12;
                res1.PaddedAsGtinType = GtinType.None;
                return res1;
            }

            // Case - GTIN-13 coded as UPC-A with 11 significant digits
            if (barcodeLen == 11)
            {
                // Branches by whether the 11 digits already end in a valid check digit.
                if (hasValidCheckDigit &&( leadingZeroCount == 0 || leadingZeroCount == 1))
                {
                    // Prepending a zero leaves the check digit computation unchanged, because GS1
                    // weights run from the right.
                    barcode = "0" + barcode;
                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.BarcodeModification = BarcodeModification.OneSignificantZeroPrepended;
                    res1.DetectedGtinType = GtinType.GTIN_12;
                    res1.PaddedAsGtinType = GtinType.None;
                    return res1;
                }

                if (!hasValidCheckDigit && (leadingZeroCount == 0 || leadingZeroCount == 1))
                {
                    // Case - GTIN-12 coded as UPC-A encodable into GTIN-13 without requirement for leading zero
                    barcode = barcode.AddCheckDigit();
                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.BarcodeModification = BarcodeModification.CheckDigitAppended;
                    res1.DetectedGtinType = GtinType.GTIN_12;
                    res1.PaddedAsGtinType = GtinType.None;
                    return res1;
                }

                // Two leading zeros with an invalid check digit: the 11 digits are taken as the
                // payload and the check digit is appended.
                if (!hasValidCheckDigit && (leadingZeroCount == 2))
                {
                    // Case - 4-ISBN coded as UPC-A - appended check digit
                    barcode = barcode.AddCheckDigit();
                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.BarcodeModification = BarcodeModification.CheckDigitAppended;
                    res1.DetectedGtinType = GtinType.GTIN_12;
                    res1.PaddedAsGtinType = GtinType.None;
                    return res1;
                }


                barcode = "0" + barcode;
                var res2 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res2.OutputBarcode = barcode;
                res2.BarcodeModification = BarcodeModification.OneSignificantZeroPrepended;
                res2.DetectedGtinType = GtinType.GTIN_12;
                res2.PaddedAsGtinType = GtinType.None;
                return res2;
            }

            // Case - GTIN-13 coded as GTIN-12 where received barcode includes check digit but misses leading digits 
            if (barcodeLen == 12)
            {
                // Four leading zeros with an invalid 12-digit check: the check digit is appended
                // and the first zero dropped, so the result stays 12 characters.
                if (leadingZeroCount == 4 && !hasValidBarcodeLength)
                {
                    barcode = barcode.AddCheckDigit().Substring(1);

                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.BarcodeModification = BarcodeModification.CheckDigitAppended | BarcodeModification.Truncated;
                    res1.DetectedGtinType = GtinType.GTIN_12;
                    res1.PaddedAsGtinType = GtinType.GTIN_12;
                    return res1;
                }
                if (leadingZeroCount == 5 && !hasValidBarcodeLength)
                {
                    barcode = barcode.AddCheckDigit().Substring(1);

                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.BarcodeModification = BarcodeModification.CheckDigitAppended | BarcodeModification.Truncated;
                    res1.DetectedGtinType = GtinType.GTIN_8;
                    res1.PaddedAsGtinType = GtinType.GTIN_12;
                    return res1;
                }

                // UPC-A 
                var res2 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res2.OutputBarcode = barcode;
                res2.DetectedGtinType = GtinType.GTIN_12 | GtinType.GTIN_13;
                res2.PaddedAsGtinType = GtinType.None;
                return res2;
            }

            // Case - equal to GTIN-13 or GTIN-12 barcode length with prepended 0
            // e.g. ISBN-13, ISSN-13
            if (barcodeLen == 13)
            {
                if (barcode.StartsWith("0"))
                {
                    var res1 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                    res1.OutputBarcode = barcode;
                    res1.DetectedGtinType = GtinType.GTIN_12;
                    res1.PaddedAsGtinType = GtinType.GTIN_13;
                    return res1;
                }

                var res2 = GetGtinComponents(barcode, gcpMap, requireValidCheckDigitForAnalysis);
                res2.OutputBarcode = barcode;
                res2.DetectedGtinType = GtinType.GTIN_13;
                res2.PaddedAsGtinType = GtinType.None;
                return res2;
            }

            // Lengths not matched above, such as under 7 or over 14, return null rather than a
            // result object.
            return null;
        }



        /// <summary>
        /// Determines whether check digit matches GS1 check digit modulo 10 algorithm 
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public static bool HasValidCheckDigit(string barcode)
        {
            // The last character is taken as the check digit. int.Parse throws if it is not a
            // digit.
            int checkDigit = int.Parse(string.Format("{0}", barcode.Last()));
            int expectedCheckDigit = Gs1Barcode.CalculateCheckDigit(barcode.Substring(0, barcode.Length - 1));
            if (expectedCheckDigit != checkDigit)
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Determines company prefix length in ISBN-13 barcode
        /// </summary>
        /// <param name="gtin13">ISBN-13 barcode. String length must be exactly 13 digits</param>
        /// <returns></returns>
        public static int GetIsbnCompanyPrefixLength(string gtin13)
        {
            if (GetIsbnComponents(gtin13, out string gcp, out string group, out string publisher, out string title,
                out string check))
            {
                // The company prefix length is "978"/"979" plus group plus publisher. For example,
                // 3 + 1 + 3 = 7 when the title is 5 digits.
                return (gcp + group + publisher).Length;
            }
            return 0;
        }

        /// <summary>
        /// Determines ISBN components from mandatory ISBN-13 barcode.
        /// </summary>
        /// <param name="gtin13">ISBN-13 barcode. String length must be exactly 13 digits</param>
        /// <param name="group"></param>
        /// <param name="publisher"></param>
        /// <param name="gcp"></param>
        /// <param name="title"></param>
        /// <param name="check"></param>
        /// <returns></returns>
        public static bool GetIsbnComponents(string gtin13, out string gcp, out string group, out string publisher, out string title, out string check)
        {
            gcp = string.Empty;
            group = string.Empty;
            publisher = string.Empty;
            title = string.Empty;
            check = string.Empty;

            // GTIN-13, probably 978-0 or 979-0 for ISBN-13
            if (gtin13.StartsWith("978") || gtin13.StartsWith("979"))
            {
                // Expects exactly 13 digits. The Substring calls below assume that length.
                gcp = gtin13.Substring(0, 3);
                string tmp = gtin13.Substring(3);
                group = tmp.Substring(0, 1);

                // Check publisher range as per ISBN Prefix File
                // https://www.isbn-international.org/export_rangemessage.xml
                List<IsbnPublisherRange> rng;
                switch (group)
                {
                    case "0":
                        rng = _group0Ranges;
                        break;

                    case "1":
                        rng = _group1Ranges;
                        break;

                    // Groups other than 0 and 1 have no range table here, so the ISBN split fails
                    // and callers get 0.
                    default:
                        // only check most common prefix, i.e. english '0' and '1'
                        return false;
                }

                tmp = tmp.Substring(1);
                // Ranges are tried in list order and the first numeric match wins. The same digits
                // can be read at different widths under different entries, so reordering the list
                // can change the split.
                foreach (IsbnPublisherRange r in rng)
                {
                    // After "978"/"979" and the group digit, 9 characters remain: publisher and
                    // title share 8 of them, and the last is the ISBN check digit. So a range with
                    // TitleLength 5 reads a 3-digit publisher prefix, and TitleLength 1 reads a
                    // 7-digit one.
                    int publisherLen = 8 - r.TitleLength;
                    string publisherPrefix =  tmp.Substring(0, publisherLen);
                    // The comparison is numeric, so leading zeros in the slice are lost. For
                    // example, "0019" read at width 4 compares as 19. The width comes from the
                    // entry's TitleLength, not from the value.
                    int publisherPrefixNumeric = int.Parse(publisherPrefix);

                    if (publisherPrefixNumeric >= r.RangeStart && publisherPrefixNumeric <= r.RangeEnd)
                    {
                        publisher = publisherPrefix;
                        tmp = tmp.Substring(publisherLen);
                        title = tmp.Substring(0, r.TitleLength);
                        tmp = tmp.Substring(r.TitleLength);

                        int chkSum = 0;
                        int multiplier = 10;
                        // Concatenated, these are always 1 + 8 = 9 digits, so the multiplier runs
                        // from 10 down to 2.
                        string cd = group + publisher + title;
                        for (int i = 0; i < cd.Length; i++)
                        {
                            char c = cd[i];
                            int digit = (byte)c - (byte)'0';
                            chkSum += digit * multiplier;
                            --multiplier;
                        }
                        // ISBN-10 check digit. The 9 digits of group, publisher and title are
                        // weighted 10 down to 2. For example, a weighted sum of 130 gives 130 % 11
                        // = 9, so the check is (11 - 9) % 11 = 2. A result of 10 is written as
                        // "X".
                        int isbnCheckDigit = (11 - chkSum % 11) % 11;
                        check = isbnCheckDigit < 10 ? string.Format("{0}", isbnCheckDigit) : "X";
                        return true;
                    }
                }
            }
            return false;
        }

        private class IsbnPublisherRange
        {
            public int RangeStart { get; set; }

            public int RangeEnd { get; set; }

            public int TitleLength { get; set; }

            public IsbnPublisherRange(int rangeStart, int rangeEnd, int titleLength)
            {
                RangeStart = rangeStart;
                RangeEnd = rangeEnd;
                TitleLength = titleLength;
                
            }
        }

        /// <summary>
        /// Each access builds a new list, so callers get a fresh copy.
        /// </summary>
        private static List<IsbnPublisherRange> _group0Ranges
        {
            get { return new List<IsbnPublisherRange>()
                {
                    new IsbnPublisherRange(0, 19, 6),
                    new IsbnPublisherRange(200, 227, 5),
                    new IsbnPublisherRange(229, 368, 5),
                    new IsbnPublisherRange(370, 638, 5),
                    new IsbnPublisherRange(640, 644, 5),
                    new IsbnPublisherRange(646, 647, 5),
                    new IsbnPublisherRange(649, 654, 5),
                    new IsbnPublisherRange(656, 699, 5),
                    new IsbnPublisherRange(2280, 2289, 4),
                    new IsbnPublisherRange(3690, 3699, 4),
                    new IsbnPublisherRange(6390, 6397, 4),
                    new IsbnPublisherRange(6550, 6559, 4),
                    new IsbnPublisherRange(7000, 8499, 4),
                    new IsbnPublisherRange(85000, 89999, 3),
                    new IsbnPublisherRange(900000, 900370, 2),
                    new IsbnPublisherRange(900372, 949999, 2),
                    new IsbnPublisherRange(6398000, 6399999, 1),
                    new IsbnPublisherRange(6450000, 6459999, 1),
                    new IsbnPublisherRange(6480000, 6489999, 1),
                    new IsbnPublisherRange(9003710, 9003719, 1),
                    new IsbnPublisherRange(9500000, 9999999, 1)
                };
            }
        }

        private static List<IsbnPublisherRange> _group1Ranges
        {
            get { return new List<IsbnPublisherRange>()
                {
                    new IsbnPublisherRange(1, 2, 6),
                    new IsbnPublisherRange(5, 5, 6),
                    new IsbnPublisherRange(0, 9, 5),
                    new IsbnPublisherRange(30, 34, 5),
                    new IsbnPublisherRange(40, 49, 5),
                    new IsbnPublisherRange(100, 397, 5),
                    new IsbnPublisherRange(714, 716, 5),
                    new IsbnPublisherRange(350, 399, 4),
                    new IsbnPublisherRange(700, 999, 4),
                    new IsbnPublisherRange(3980, 5499, 4),
                    new IsbnPublisherRange(6500, 6799, 4),
                    new IsbnPublisherRange(6860, 7139, 4),
                    new IsbnPublisherRange(7170, 7319, 4),
                    new IsbnPublisherRange(7620, 7634, 4),
                    new IsbnPublisherRange(7900, 7999, 4),
                    new IsbnPublisherRange(8672, 8675, 4),
                    new IsbnPublisherRange(9730, 9877, 4),
                    new IsbnPublisherRange(55000, 64999, 3),
                    new IsbnPublisherRange(68000, 68599, 3),
                    new IsbnPublisherRange(74000, 76199, 3),
                    new IsbnPublisherRange(76500, 77499, 3),
                    new IsbnPublisherRange(77540, 77639, 3),
                    new IsbnPublisherRange(77650, 77699, 3),
                    new IsbnPublisherRange(77830, 78999, 3),
                    new IsbnPublisherRange(80000, 83799, 3),
                    new IsbnPublisherRange(83850, 86719, 3),
                    new IsbnPublisherRange(86760, 86979, 3),
                    new IsbnPublisherRange(869800, 915999, 2),
                    new IsbnPublisherRange(916506, 916869, 2),
                    new IsbnPublisherRange(916908, 919599, 2),
                    new IsbnPublisherRange(919655, 972999, 2),
                    new IsbnPublisherRange(987800, 991149, 2),
                    new IsbnPublisherRange(991200, 998989, 2),
                    new IsbnPublisherRange(670000, 699999, 1),
                    new IsbnPublisherRange(7320000, 7399999, 1),
                    new IsbnPublisherRange(7635000, 7649999, 1),
                    new IsbnPublisherRange(7750000, 7735999, 1),
                    new IsbnPublisherRange(7764000, 7764999, 1),
                    new IsbnPublisherRange(7770000, 7782999, 1),
                    new IsbnPublisherRange(8380000, 8384999, 1),
                    new IsbnPublisherRange(9160000, 9165059, 1),
                    new IsbnPublisherRange(9168700, 9169079, 1),
                    new IsbnPublisherRange(9196000, 9196549, 1),
                    new IsbnPublisherRange(9911500, 9911999, 1),
                    new IsbnPublisherRange(9989900, 9999999, 1)
                };
            }
        }

        /// <summary>
        /// Checks whether the barcode starts with number prefixes like 977 and 978,
        /// as denoted by https://www.gs1.org/standards/id-keys/company-prefix
        /// </summary>
        /// <param name="gtin"></param>
        /// <returns></returns>
        private static bool StartsWithRestrictedPrefix(string gtin)
        {
            // Non-numeric first characters count as not restricted.
            if (!int.TryParse(gtin.Substring(0, 3), out int prefix))
            {
                return false;
            }

            // Special Purpose Prefixes,
            // while not in the official restricted prefix range, the barcode prefix of non-GTIN herein represented assets 
            if ((prefix >= 0 && prefix <= 99) ||
                (prefix >= 200 && prefix <= 299) ||
                prefix == 952 || 
                (prefix >= 977 && prefix <= 999)) 
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Used by the analysis to bring every length to the 13 characters the prefix lookup
        /// expects.
        /// </summary>
        public static string ToGtin13(this string barcode)
        {
            // Pad MTIN-8 to GTIN-13
            // Strip outer indicator digit from GTIN-14
            // No op for everything else
            if (barcode.Length == 14)
            {
                return barcode.Substring(1);
            }
            else if (barcode.Length < 13)
            {
                return barcode.PadLeft(13, '0');
            }
            else
            {
                return barcode;
            }
        }

        /// <summary>
        /// Treats the whole input as payload, so the result is one character longer than the input.
        /// </summary>
        public static string AddCheckDigit(this string barcode)
        {
            int cd = Gs1Barcode.CalculateCheckDigit(barcode);
            return barcode + cd.ToString();
        }
    }
}
