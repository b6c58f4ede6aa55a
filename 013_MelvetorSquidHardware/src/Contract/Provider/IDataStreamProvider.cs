namespace Melvetor.Squid.Hardware.Contract.Provider
{
    using Melvetor.Squid.Hardware.EventArgs;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// A source of text messages (TCP, UDP, serial, simulated) that reports its data and its
    /// connection changes.
    /// </summary>
    public interface IDataStreamProvider
    {
        /// <summary>
        /// Raised for each message received.
        /// </summary>
        event EventHandler<StreamDataReceivedEventArgs> StreamDataReceivedEventHandler;

        /// <summary>
        /// Raised when the stream connects or disconnects.
        /// </summary>
        event EventHandler<StreamConnectionChangedEventArgs> StreamConnectionChangedEventHandler;

        /// <summary>
        /// True while streaming.
        /// </summary>
        bool IsStreaming { get; }

        /// <summary>
        /// Starts streaming, optionally reconnecting when the link drops.
        /// </summary>
        Task<bool> StartStreamingAsync(bool autoReconnect);

        /// <summary>
        /// Stops streaming.
        /// </summary>
        void StopStreaming();
    }
}
