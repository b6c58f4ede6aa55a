using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Reports an application-wide error, such as the server or local services being unreachable.
    /// </summary>
    public class PrintAppErrorMessage
    {
        public PrintAppErrorMessage(PrintAppErrorType errorType, object data = null)
        {
            ErrorType = errorType;
            Data = data;
        }

        /// <summary>
        /// What went wrong.
        /// </summary>
        public PrintAppErrorType ErrorType { get; }

        /// <summary>
        /// Anything the sender adds; may be null.
        /// </summary>
        public object Data { get; }
    }
}
