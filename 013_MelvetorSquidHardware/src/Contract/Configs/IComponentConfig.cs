namespace Melvetor.Squid.Hardware.Contract.Configs
{
    using System;

    /// <summary>
    /// A device component on a numbered port.
    /// </summary>
    public interface IComponentConfig
    {
        /// <summary>
        /// The component's id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The component's name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The port the component is on.
        /// </summary>
        int PortNo { get; set; }
    }
}
