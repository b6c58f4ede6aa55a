/*
 * Tracks a printer's state on three axes (communication, operational and functional) and reports
 * changes through a callback. The callback receives a snapshot of the old state and the live
 * object. UpdateStatus raises the callback and keeps an Error communication status until a
 * Connected or Disconnected arrives. Static helpers turn each enum value into display text, and
 * GetErrorMessage joins the three into one line; the instance versions read the current values.
 */
using Torrimex.Print.PrinterApi.Printers;
using Melvetor.Squid.Lite.Extensions;
using System;

namespace Torrimex.Print.PrinterApi.Model
{
    public class TorrimexPrinterStatus
    {
        /// <summary>
        /// Printer communication status.
        /// </summary>
        public TorrimexPrinterComStatus PrinterComStatus { get; private set; }

        /// <summary>
        /// Printer operational status.
        /// </summary>
        public TorrimexPrinterOperationalStatus PrinterOperationalStatus { get; set; }

        /// <summary>
        /// Fuctional issues detected by printer.
        /// </summary>
        public TorrimexPrinterFunctionalStatus PrinterFunctionalStatus { get; private set; }

        /// <summary>
        /// Called by UpdateStatus with (previous, current). Previous is a shallow copy taken before
        /// the change; current is this instance, which later updates keep changing. Setting
        /// PrinterOperationalStatus directly does not raise it.
        /// </summary>
        public Action<TorrimexPrinterStatus, TorrimexPrinterStatus> OnTorrimexPrinterStatusChanged { get; set; }

        /// <summary>
        /// Starts disconnected, offline and with no errors, so a first UpdateStatus with those same
        /// values raises nothing.
        /// </summary>
        public TorrimexPrinterStatus()
        {
            this.PrinterComStatus = TorrimexPrinterComStatus.Disconnected;
            this.PrinterOperationalStatus = TorrimexPrinterOperationalStatus.Offline;
            this.PrinterFunctionalStatus = TorrimexPrinterFunctionalStatus.No_Errors;
        }

        public void UpdateStatus(TorrimexPrinterComStatus comStatus, TorrimexPrinterOperationalStatus operationalStatus, TorrimexPrinterFunctionalStatus functionalStatus)
        {
            // Does nothing when all three values match, so repeated polls reporting the same state
            // fire no callback.
            if (comStatus != this.PrinterComStatus || operationalStatus != this.PrinterOperationalStatus || functionalStatus != this.PrinterFunctionalStatus)
            {
                // The snapshot is taken before any field changes, so the callback sees the old
                // values.
                var previousStatus = (TorrimexPrinterStatus) this.MemberwiseClone();
                // An Error communication status is sticky: while the current value is Error, only
                // Connected or Disconnected replace it, and any other incoming value is dropped
                // while the other two statuses still update. Because the outer check compares the
                // incoming value, a call that differs only in a dropped com status still fires the
                // callback with unchanged values.
                if (PrinterComStatus != TorrimexPrinterComStatus.Error || (PrinterComStatus == TorrimexPrinterComStatus.Error && (comStatus == TorrimexPrinterComStatus.Connected || comStatus == TorrimexPrinterComStatus.Disconnected)))
                {
                    this.PrinterComStatus = comStatus;
                }
                this.PrinterOperationalStatus = operationalStatus;
                this.PrinterFunctionalStatus = functionalStatus;

                // Invoked synchronously on the caller's thread after all fields are set.
                OnTorrimexPrinterStatusChanged?.Invoke(previousStatus, this);
            }
        }

        /// <summary>
        /// Instance getters pass this object's current values to the static mappers.
        /// </summary>
        public string GetComStatus()
        {
            return GetComStatus( this.PrinterComStatus);
        }
        public string GetOperationalStatus()
        {
            return GetOperationalStatus(this.PrinterOperationalStatus);
        }
        public string GetFunctionalStatus()
        {
            return GetFunctionalStatus(this.PrinterFunctionalStatus);
        }
        public string GetErrorMessage()
        {
            return GetErrorMessage(this);
        }


        /// <summary>
        /// Unlisted values read as "Disconnected".
        /// </summary>
        public static string GetComStatus(TorrimexPrinterComStatus status)
        {
            switch (status)
            {
                case TorrimexPrinterComStatus.Connected:
                    return "Connected";
                case TorrimexPrinterComStatus.Disconnected:
                    return "Disconnected";
                case TorrimexPrinterComStatus.Error:
                    return "Error";
                default:
                    return "Disconnected";
            }
        }
    
        /// <summary>
        /// Offline and any unlisted value fall through to the default "Offline".
        /// </summary>
        public static string GetOperationalStatus(TorrimexPrinterOperationalStatus status)
        {
            switch (status)
            {
                case TorrimexPrinterOperationalStatus.Online:
                    return "Online";
                case TorrimexPrinterOperationalStatus.Online_Waiting_For_Data:
                    return "Online, Waiting For Data";
                case TorrimexPrinterOperationalStatus.Online_Compiling_Print_Job:
                    return "Online, Compiling Print Job";
                case TorrimexPrinterOperationalStatus.Online_Printing:
                    return "Online, Printing";
                case TorrimexPrinterOperationalStatus.Online_Waiting_To_Dispense_Label:
                    return "Online, Waiting To Dispense Label";
                case TorrimexPrinterOperationalStatus.Offline_Error:
                    return "Offline, Error";
                default:
                    return "Offline";
            }
        }
        
        /// <summary>
        /// Unknown_Error and any unlisted value both give "Unknown error".
        /// </summary>
        public static string GetFunctionalStatus(TorrimexPrinterFunctionalStatus status)
        {
            switch (status)
            {
                case TorrimexPrinterFunctionalStatus.No_Errors:
                    return "No Errors";
                case TorrimexPrinterFunctionalStatus.Ribbon_Near_End:
                    return "Ribbon near end";
                case TorrimexPrinterFunctionalStatus.Buffer_Near_Full:
                    return "Buffer near full";
                case TorrimexPrinterFunctionalStatus.Ribbon_Near_End_And_Buffer_Near_Full:
                    return "Ribbon near and & Buffer near full";
                case TorrimexPrinterFunctionalStatus.Print_Stop_No_Error:
                    return "Printer stopped (No Error)";
                case TorrimexPrinterFunctionalStatus.Head_Open:
                    return "Head Open";
                case TorrimexPrinterFunctionalStatus.Paper_End:
                    return "Out of paper";
                case TorrimexPrinterFunctionalStatus.Ribbon_End:
                    return "Out of ribbon";
                case TorrimexPrinterFunctionalStatus.Media_Error:
                    return "Paper error";
                case TorrimexPrinterFunctionalStatus.Sensor_Error:
                    return "Sensor error";
                case TorrimexPrinterFunctionalStatus.Head_Error:
                    return "Head error";
                case TorrimexPrinterFunctionalStatus.Cutter_Error:
                    return "Cutter error";
                case TorrimexPrinterFunctionalStatus.Other_Error:
                    return "Other error";
                case TorrimexPrinterFunctionalStatus.Receive_Buffer_Full:
                    return "Receive Buffer Full";
                case TorrimexPrinterFunctionalStatus.Memory_Card_Error:
                    return "Memory Card Error";
                case TorrimexPrinterFunctionalStatus.Comms_Error:
                    return "Comms Error";
                case TorrimexPrinterFunctionalStatus.Rfid_Tag_Error:
                    return "Rfid Tag Error";
                case TorrimexPrinterFunctionalStatus.Unknown_Error:
                    return "Unknown error";
                default:
                    return "Unknown error";
            }
        }
        
        /// <summary>
        /// Joins the three texts with " - "; for example, Connected, Online_Printing and Head_Open
        /// give "Connected - Online, Printing - Head Open". Throws on a null status.
        /// </summary>
        public static string GetErrorMessage(TorrimexPrinterStatus printerStatus)
        {
            var comStatusString = GetComStatus(printerStatus.PrinterComStatus);
            var opStatusString = GetOperationalStatus(printerStatus.PrinterOperationalStatus);
            var funStatusString = GetFunctionalStatus(printerStatus.PrinterFunctionalStatus);
            return comStatusString + " - " + opStatusString + " - " + funStatusString;
        }
    }
}
