using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Service
{
    /// <summary>
    /// Event arguments for when a message is logged to the API, used to notify subscribers of the event and provide the message content.
    /// </summary>
    public class MessageLoggedToApiEventArgs : System.EventArgs
    {
        /// <summary>
        /// Log message. Null if no message is available.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Stores the message as given, with no null check, so a null argument leaves Message null.
        /// </summary>
        public MessageLoggedToApiEventArgs(string message)
        {
            this.Message = message;
        }
    }
}
