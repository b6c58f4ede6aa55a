/*
 * Shared defaults for input and output pin configs: a new Guid, port 1, enabled, and active state
 * true.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using System;

    public abstract class IoPinConfigBase
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = "Sensor";
        public int PortNo { get; set; } = 1;
        public bool IsEnabled { get; set; } = true;
        public bool ActiveState { get; set; } = true;
    }
}
