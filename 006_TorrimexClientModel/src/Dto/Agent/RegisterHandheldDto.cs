namespace Torrimex.Client.Model.Dto.Agent
{
    /// <summary>
    /// This has no Id and extends no entity base; it carries only what registration needs.
    /// </summary>
    public class RegisterHandheldDto
    {
        /// <summary>
        /// The device iFrame ID
        /// </summary>
        public string HardwareKey { get; set; }

        /// <summary>
        /// Name is required upon register
        /// </summary>
        public string Name { get; set; }
    }
}
