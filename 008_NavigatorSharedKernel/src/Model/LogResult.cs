/*
 * Result of a logging call. It holds the logged message text, the id of the stored error record,
 * or both, depending on which constructor was used.
 */
using System;

namespace Navigator.SharedKernel.Model
{
    public class LogResult
    {

        public string LoggedMessage { get; set; }

        public Guid? ErrorLogId { get; set; }



        public LogResult(string loggedMessage)
        {
            LoggedMessage = loggedMessage;
        }

        public LogResult(Guid? errorLogId)
        {
            ErrorLogId = errorLogId;
        }


        public LogResult(string loggedMessage, Guid? errorLogId)
        {
            LoggedMessage = loggedMessage;
            ErrorLogId = errorLogId;
        }
    }
}
