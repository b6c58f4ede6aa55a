namespace Torrimex.Client.Processors.Encoding
{
    public static class SgtinGenerator
    {
        /// <summary>
        /// Generates an SGTIN Serialised POS Tag
        /// </summary>
        /// <param name="companyPrefix">The Company Prefix</param>
        /// <param name="itemReference">The Item Reference</param>
        /// <param name="serialNumber">The Serial number</param>
        public static string GenerateSgtin96PosTag(string companyPrefix, string itemReference, long serialNumber)
        {
            // The EPC is encoded as SGTIN-96 with the POS item merchandise type. SGTIN-96 holds
            // the serial in 38 bits, so at most 274,877,906,943.
            var epc = new SgtinTagCoder(SgtinTagCoder.EPCEncoding.SGTIN96, SgtinTagCoder.MerchandiseType.PosItem,
                companyPrefix, itemReference, serialNumber);

            return epc.EPC;
        }
    }
}
