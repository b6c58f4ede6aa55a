namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Defines print event lifecycle signals.
    /// </summary>
    public enum PrintEventType
    {
        /// <summary>
        /// The job was cancelled.
        /// </summary>
        Job_Cancelled,
        /// <summary>
        /// The job failed with a printer or driver error.
        /// </summary>
        Job_Error_Occurred,
        /// <summary>
        /// A monitoring service failed.
        /// </summary>
        Job_Monitor_Error_Occurred,
        /// <summary>
        /// The job was paused.
        /// </summary>
        Job_Paused,
        /// <summary>
        /// The job was restored.
        /// </summary>
        Job_Restored,
        /// <summary>
        /// The job was restarted.
        /// </summary>
        Job_Restarted,
        /// <summary>
        /// The job was resumed.
        /// </summary>
        Job_Resumed
    };

    /// <summary>
    /// Defines native print job outcomes.
    /// </summary>
    public enum TorrimexPrintJobResult
    {
        /// <summary>
        /// The job completed successfully.
        /// </summary>
        Success,
        /// <summary>
        /// The job was cancelled by the user.
        /// </summary>
        UserCancelled,
        /// <summary>
        /// The printer reported an error.
        /// </summary>
        PrinterError,
        /// <summary>
        /// The server or print workflow reported an error.
        /// </summary>
        ServerError
    }
}
