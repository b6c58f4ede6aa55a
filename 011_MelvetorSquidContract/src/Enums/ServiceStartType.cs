using System.ComponentModel;

namespace Melvetor.Squid.Contract.Enums
{
    /// <summary>
    /// Service start type
    /// </summary>
    public enum ServiceStartType
    {
        /// <summary>
        /// Disabled
        /// </summary>
        [Description("disabled")]
        Disabled,
        /// <summary>
        /// Manual
        /// </summary>
        [Description("demand")]
        Manual,
        /// <summary>
        /// Auto
        /// </summary>
        [Description("auto")]
        Auto,
        /// <summary>
        /// Automatic and then delay
        /// </summary>
        [Description("delayed-auto")]
        AutoDelayed,
    }
}
