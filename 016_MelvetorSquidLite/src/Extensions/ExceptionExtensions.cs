using System;
using System.Text;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class ExceptionExtensions
    {
        /// <summary>
        /// The type, message and stack trace of the exception and of each inner exception, one
        /// block after another.
        /// </summary>
        public static string CreateExceptionString(this Exception e)
        {
            var builder = new StringBuilder();
            for (var current = e; current != null; current = current.InnerException)
            {
                if (current != e)
                {
                    builder.AppendLine("Inner exception:");
                }

                builder.AppendLine($"{current.GetType().FullName}: {current.Message}");
                builder.AppendLine(current.StackTrace);
            }

            return builder.ToString();
        }
    }
}
