namespace Melvetor.Squid.Hardware.Enum
{
    /// <summary>
    /// Values follow bank numbers, not declaration order: EPC is 1 and TID is 2.
    /// </summary>
    public enum UhfRfidMemoryBank
    {
        Reserved = 0, // access, kill
        TID = 2,      // unique tag id
        EPC = 1,      // tag barcode data
        User = 3      // user memory
    }
}
