namespace Torrimex.Client.Model.Enums
{
    /// <summary>
    /// Represents the lifecycle stage of a service record
    /// </summary>
    public enum ServiceRecordStatus
    {
        /// <summary>
        /// Service record has been created but not yet started
        /// </summary>
        Open,

        /// <summary>
        /// Service record has been started and is actively in progress
        /// </summary>
        InProgress,

        /// <summary>
        /// Service record has been completed
        /// </summary>
        Complete,

        /// <summary>
        /// Service record has been cancelled
        /// </summary>
        Cancelled
    }
}
