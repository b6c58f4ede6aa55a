/*
 * Five exception types that differ only by type name, each built from a message and the inner
 * exception it wraps. None adds fields, so code that tells them apart must catch or test the
 * specific type. None offers a parameterless or message-only constructor.
 */
using System;

namespace Navigator.SharedKernel.Exceptions
{
    public class TrivialErrorLogException : Exception
    {
        public TrivialErrorLogException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class MinorErrorLogException : Exception
    {
        public MinorErrorLogException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class MajorErrorLogException : Exception
    {
        public MajorErrorLogException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class CriticalErrorLogException : Exception
    {
        public CriticalErrorLogException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class ShowStopperErrorLogException : Exception
    {
        public ShowStopperErrorLogException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
