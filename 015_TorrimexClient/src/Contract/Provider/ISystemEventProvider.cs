using Navigator.SharedKernel.Events;
using System;

namespace Torrimex.Client.Contract.Provider
{
    /// <summary>
    /// Interface for System event provider.
    /// </summary>
    public interface ISystemEventProvider
    {
        /// <summary>
        /// Event triggered whenever a system event message is sent.
        /// </summary>
        event EventHandler<SystemEventMessage> SystemEventMessage;
    }
}
