/*
 * Names a component and its port; its Id is generated at construction and has no public setter.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Contract.Configs;
    using System;

    public class ComponentConfig : IComponentConfig
    {
        public Guid Id { get; private set; } = Guid.NewGuid();
        public string Name { get; set; }
        public int PortNo { get; set; }
    }
}
