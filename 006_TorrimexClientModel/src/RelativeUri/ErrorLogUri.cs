/*
 * Holds relative route strings for the error log service; CreateErrorlog maps to the LogError
 * action, and the get and delete routes append a Guid as a path segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class ErrorLogUri
    {
        public static string ServiceName => "Api/Errors";

        public static string CreateErrorlog => "LogError";

        public static string GetErrorLogs => "GetFilteredErrorLogs";

        public static string GetErrorLog(Guid id) => $"GetErrorLog/{id}";

        public static string DeleteErrorLog(Guid id) => $"DeleteErrorLog/{id}";
    }
}
