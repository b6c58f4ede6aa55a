namespace Torrimex.Print.PrinterApi.Printers
{
    /// <summary>
    /// Defines printer language.
    /// </summary>
    public enum TorrimexPrintLabelTemplateType
    {
        /// <summary>
        /// SATO-based label printer language.
        /// </summary>
        Sbpl,
        /// <summary>
        /// Zebra-based label printer language.
        /// </summary>
        Zpl
    }

    /// <summary>
    /// Defines printer communications status.
    /// </summary>
    public enum TorrimexPrinterComStatus
    {
        /// <summary>
        /// Printer is operational.
        /// </summary>
        Connected,
        /// <summary>
        /// Communication with printer is broken.
        /// </summary>
        Disconnected,
        /// <summary>
        /// An error has been communicated.
        /// </summary>
        Error
    }

    /// <summary>
    /// Defines printer functional status.
    /// </summary>
    public enum TorrimexPrinterFunctionalStatus
    {
        /// <summary>
        /// No errors detected.
        /// </summary>
        No_Errors,
        /// <summary>
        /// Ribbon is near end.
        /// </summary>
        Ribbon_Near_End,
        /// <summary>
        /// Buffer is near full.
        /// </summary>
        Buffer_Near_Full,
        /// <summary>
        /// Ribbon is near end and buffer is near full.
        /// </summary>
        Ribbon_Near_End_And_Buffer_Near_Full,
        /// <summary>
        /// Print stop, no error detected yet.
        /// </summary>
        Print_Stop_No_Error,
        /// <summary>
        /// Printer head is open.
        /// </summary>
        Head_Open,
        /// <summary>
        /// Paper has already ended.
        /// </summary>
        Paper_End,
        /// <summary>
        /// Ribbon has already run out.
        /// </summary>
        Ribbon_End,
        /// <summary>
        /// Media error detected by printer media sensor.
        /// </summary>
        Media_Error,
        /// <summary>
        /// Sensor error with no specific reason.
        /// </summary>
        Sensor_Error,
        /// <summary>
        /// Printer head error.
        /// </summary>
        Head_Error,
        /// <summary>
        /// Cutter error.
        /// </summary>
        Cutter_Error,
        /// <summary>
        /// Some other unknown error.
        /// </summary>
        Other_Error,
        /// <summary>
        /// Receive buffer is full.
        /// </summary>
        Receive_Buffer_Full,
        /// <summary>
        /// Printer user memory card error.
        /// </summary>
        Memory_Card_Error,
        /// <summary>
        /// Communication error.
        /// </summary>
        Comms_Error,
        /// <summary>
        /// RFID tag error.
        /// </summary>
        Rfid_Tag_Error,
        /// <summary>
        /// Cause of error could not be determined.
        /// </summary>
        Unknown_Error
    }

    /// <summary>
    /// Defines printer operational status.
    /// </summary>
    public enum TorrimexPrinterOperationalStatus
    {
        /// <summary>
        /// Printer is online and operational.
        /// </summary>
        Online,
        /// <summary>
        /// Printer is online and waiting for data.
        /// </summary>
        Online_Waiting_For_Data,
        /// <summary>
        /// Printer is online and printing a label.
        /// </summary>
        Online_Printing,
        /// <summary>
        /// Printer is online, it is ready to dispense a label.
        /// </summary>
        Online_Waiting_To_Dispense_Label,
        /// <summary>
        /// Printer is online, it is waiting to compile the label.
        /// </summary>
        Online_Compiling_Print_Job,
        /// <summary>
        /// Printer is offline.
        /// </summary>
        Offline,
        /// <summary>
        /// Printer has had an error.
        /// </summary>
        Offline_Error
    }

    /// <summary>
    /// Defines the print label state.
    /// </summary>
    public enum PrintLabelState
    {
        /// <summary>
        /// The print label request has not been sent to the printer.
        /// </summary>
        NotSent,
        /// <summary>
        /// The print label request has been sent to the printer.
        /// </summary>
        Sent,
        /// <summary>
        /// Failed to send print label request.
        /// </summary>
        Failed,
        /// <summary>
        /// Sent to the printer; the same value as Sent.
        /// </summary>
        SentToPrinter = Sent
    }
}
