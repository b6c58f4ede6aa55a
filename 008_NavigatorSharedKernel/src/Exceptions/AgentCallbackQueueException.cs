/*
 * Exception type with the three standard constructors: no arguments, a message, or a message plus
 * the inner exception it wraps.
 */
using System;

namespace Navigator.SharedKernel.Exceptions
{
    public class AgentCallbackQueueException : Exception
    {
        public AgentCallbackQueueException()
        {
        }

        public AgentCallbackQueueException(string message) : base(message)
        {
        }

        public AgentCallbackQueueException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
