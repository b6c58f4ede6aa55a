namespace Melvetor.Squid.Hardware.Enum
{
    /// <summary>
    /// Members from AZTEC up are single bits so they can be combined as a mask; INVALID and OTHER
    /// are not bits.
    /// </summary>
    public enum BarcodeSymbology
    {
        INVALID = -1,
        OTHER = 0,
        AZTEC = 1, // 2D AZTEC code
        CODABAR = 2, // Codabar 1D format
        CODE_39 = 4, // Code 39
        CODE_93 = 8, // Code 93
        CODE_128 = 16, // Code 128
        DATA_MATRIX = 32, // 2D DATAMATRIX Matrix
        EAN_8 = 64, 	// EAN-8 1D format
        EAN_13 = 128, 	// EAN-13 1D format
        ITF = 256, 		 // ITF 1D format
        MAXICODE = 512, 	// 2D MaxiCode
        PDF_417 = 1024, 	// 2D PDF417
        QR_CODE = 2048, 	// 2D QR Code
        RSS_14 = 4096, 	// RSS-14 1D format
        RSS_EXPANDED = 8192, 	// RSS-Expanded 1D format
        /// <summary>
        /// Hex continues the powers of two: 0x4000 is 16384, the next bit after RSS_EXPANDED's
        /// 8192.
        /// </summary>
        UPC_A = 0x4000, // UPC-A 1D format
        UPC_E = 0x8000,  // UPC-E 1D format
        UPC_EAN_EXTENSION = 0x10000, // UPC/EAN extension format. Not for direct use
        MSI = 0x20000, // MSI
        PLESSEY = 0x40000,	// PLESSEY

        /// <summary>
        /// Composite mask of 1D formats only; AZTEC, DATA_MATRIX, MAXICODE, PDF_417, QR_CODE,
        /// UPC_EAN_EXTENSION and PLESSEY are left out.
        /// </summary>
        All_1D = CODABAR | CODE_39 | CODE_93 | CODE_128 | EAN_8 | EAN_13 | ITF | RSS_14 | RSS_EXPANDED | UPC_A | UPC_E | MSI
    }
}
