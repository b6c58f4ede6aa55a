namespace Melvetor.Squid.Hardware.Devices.Components
{
    using Melvetor.Squid.Hardware.Contract.Devices;
    using Melvetor.Squid.Hardware.EventArgs;
    using System;

    /// <summary>
    /// One antenna port of a reader. It listens to the reader's reads and passes on those made on
    /// its own port.
    /// </summary>
    public class UhfAntenna : IAntenna, IDisposable
    {
        private readonly IUhfReader _reader;

        public UhfAntenna(IUhfReader reader, Guid id, int portNo)
        {
            _reader = reader;
            Id = id;
            PortNo = portNo;
            _reader.TagObserved += Reader_TagObserved;
        }

        /// <summary>
        /// Settable so the reader can take a changed id from its settings.
        /// </summary>
        public Guid Id { get; set; }

        public int PortNo { get; }

        public bool HasListener => TagObserved != null;

        public event EventHandler<TagEventArgs> TagObserved;

        private void Reader_TagObserved(object sender, TagEventArgs e)
        {
            if (e.Tag.AntennaNo == PortNo)
            {
                TagObserved?.Invoke(this, e);
            }
        }

        public void Dispose()
        {
            _reader.TagObserved -= Reader_TagObserved;
        }
    }
}
