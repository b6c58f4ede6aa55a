/*
 * Renders an exception and its whole InnerException chain as a multi-line text report, with extra
 * server details when the exception is a WebRepoException. The public extension method owns one
 * StringBuilder and hands it to a private recursive overload, which appends each level in turn, so
 * the output reads from the outermost exception inward.
 */
using Torrimex.Client.Exceptions;
using System;
using System.Text;

namespace Torrimex.Client.Helpers
{
    public static class ExceptionFormatter
    {
        public static string CreateTorrimexExceptionString(
            this Exception e)
        {
            StringBuilder sb = new StringBuilder();
            CreateTorrimexExceptionString(sb, e, string.Empty);
            return sb.ToString();
        }

        /// <summary>
        /// Each nested level gets two more spaces of indent and an "Inner " prefix. The top call
        /// passes an empty indent, so the first header has no prefix. A null indent is treated as
        /// empty.
        /// </summary>
        private static void CreateTorrimexExceptionString(StringBuilder sb, Exception e,
            string indent)
        {
            if (indent == null)
                indent = string.Empty;
            else if (indent.Length > 0)
            {
                sb.AppendFormat("{0}Inner ", indent);
            }
            if (e is WebRepoException)
            {
                var webex = e as WebRepoException;
                sb.Append("WebRepoException Found:");
                // Server messages are written only when the list is non-empty, one line each as
                // error code, message and field.
                if (webex.ServerMessages != null && webex.ServerMessages.Count > 0)
                {
                    sb.AppendFormat("\n{0}Server Messages:", indent);
                    foreach (var serverMsg in webex.ServerMessages)
                    {
                        sb.AppendFormat("\n{0} => {1}: {2} - {3}", indent, serverMsg.ErrorCode.ToString(), serverMsg.Message, serverMsg.Field);
                    }
                }
                sb.AppendFormat("\n{0}StatusCode: {1}", indent, webex.StatusCode.ToString());
                sb.AppendFormat("\n{0}URL: {1}", indent, webex.Url);
                sb.AppendFormat("\n{0}Payload: {1}", indent, webex.Payload);
            }
            else
            {
                sb.Append("Exception Found:");
            }
            sb.AppendFormat("\n{0}Type: {1}", indent, e.GetType().FullName);
            sb.AppendFormat("\n{0}Message: {1}", indent, e.Message);
            sb.AppendFormat("\n{0}Source: {1}", indent, e.Source);

            sb.AppendFormat("\n{0}Stacktrace: {1}", indent, e.StackTrace);
            // Recursion follows InnerException until it is null, so the report has one section per
            // exception in the chain.
            if (e.InnerException != null)
            {
                sb.Append("\n");
                CreateTorrimexExceptionString(sb, e.InnerException, indent + "  ");
            }
        }
        
        /// <summary>
        /// Formats a single CustomResponseMessage in the same "code: message - field" layout used
        /// for the server message lines above.
        /// </summary>
        public static string GetResponseMessageString(this Model.Responses.CustomResponseMessage msg)
        {
            return $"{msg.ErrorCode.ToString()}: {msg.Message} - {msg.Field}";
        }
    }
}
