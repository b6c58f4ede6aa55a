using System;
using Navigator.SharedKernel.Enums;

namespace Navigator.SharedKernel.Interfaces
{
    /// <summary>
    /// The application's logger; the Guid is the organisation the entry belongs to, if any.
    /// </summary>
    public interface ILogger
    {
        void Log(string message);

        void Log(Exception exception, Guid? organisationId);

        void Log(string message, Exception exception, Guid? organisationId);

        void Log(string message, LogErrorLevel level, Guid? organisationId);

        void Log(string message, LogErrorLevel level, Exception exception, Guid? organisationId);
    }
}
