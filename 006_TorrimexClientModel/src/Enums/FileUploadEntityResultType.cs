namespace Torrimex.Client.Model.Enums
{
    // File Upload File Entity Result Type
    public enum FileUploadEntityResultType
    {
        /// <summary>
        /// Success is 0, so an unset entity result reads as Success.
        /// </summary>
        Success,
        Error,
        Skipped
    }
}
