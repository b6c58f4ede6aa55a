namespace Torrimex.Client.Model.Enums
{
    // Result of a File Upload Operation
    public enum FileUploadResultType
    {
        /// <summary>
        /// Success is 0, so an unset upload result reads as Success.
        /// </summary>
        Success,
        Error
    }
}
