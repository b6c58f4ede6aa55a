namespace Gs1EpcEncoder.RFID.Base
{
    /// <summary>
    /// Base of all GS1 EPC pure identities (the urn:epc:id form, without filter or partition)
    /// </summary>
    public abstract class Gs1EpcId
    {
        /// <summary>
        /// Gets an EpcUri representation of this instance
        /// </summary>
        public abstract EpcUri ToUri();
    }
}
