/*
 * Converts the MIME-type settings of HttpRequestConfig, HttpRequestExtras and
 * ClientCredentialsHttpRequestAuthConfig into header text for Accept and Content-Type. Every
 * method follows one rule: the CustomAccept enum value returns the object's CustomAcceptString
 * unchanged, and any other value returns the text GetDescription gives for that enum member. The
 * HttpRequestConfig pair reads its settings directly, while the other two pairs first test
 * HasValue and return null when nothing was set.
 */
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Net.Client.Http.Config;

namespace Melvetor.Squid.Net.Client.Http
{
    public static class HttpMimeTypeExtensions
    {
        /// <summary>
        /// Used for the client-wide setting; there is no HasValue test, so the result always comes
        /// from CustomAcceptString or from the enum description.
        /// </summary>
        public static string GetAcceptString(this HttpRequestConfig config)
        {
            if (config.Accept == HttpRequestMimeTypes.CustomAccept)
            {
                return config.CustomAcceptString;
            }
            else
            {
                return config.Accept.GetDescription();
            }
        }
        
        /// <summary>
        /// Selecting CustomAccept as the content type also returns CustomAcceptString, so one
        /// custom string serves both headers of the same object.
        /// </summary>
        public static string GetContentTypeString(this HttpRequestConfig config)
        {
            if (config.ContentType == HttpRequestMimeTypes.CustomAccept)
            {
                return config.CustomAcceptString;
            }
            else
            {
                return config.ContentType.GetDescription();
            }
        }

        /// <summary>
        /// Per-request override; a null result means "not supplied", so the Accept value from the
        /// base config stays in effect.
        /// </summary>
        public static string GetAcceptString(this HttpRequestExtras extras)
        {
            if (extras.Accept.HasValue)
            {
                if (extras.Accept == HttpRequestMimeTypes.CustomAccept)
                {
                    return extras.CustomAcceptString;
                }
                else
                {
                    return extras.Accept.GetDescription();
                }
            }
            
            // Returning null in order that this value isn't overridden later in code
            return null;
        }
        
        /// <summary>
        /// Same rule as the Accept override, applied to the per-request ContentType.
        /// </summary>
        public static string GetContentTypeString(this HttpRequestExtras extras)
        {
            if (extras.ContentType.HasValue)
            {
                if (extras.ContentType == HttpRequestMimeTypes.CustomAccept)
                {
                    return extras.CustomAcceptString;
                }
                else
                {
                    return extras.ContentType.GetDescription();
                }
            }
            
            // Returning null in order that this value isn't overridden later in code
            return null;
        }

        /// <summary>
        /// Same null-when-unset rule for client-credentials auth requests, reading that config's
        /// own Accept and CustomAcceptString.
        /// </summary>
        public static string GetAcceptString(this ClientCredentialsHttpRequestAuthConfig config)
        {
            if (config.Accept.HasValue)
            {
                if (config.Accept == HttpRequestMimeTypes.CustomAccept)
                {
                    return config.CustomAcceptString;
                }
                else
                {
                    return config.Accept.GetDescription();
                }
            }
            
            // Returning null in order that this value isn't overridden later in code
            return null;
        }
        
        public static string GetContentTypeString(this ClientCredentialsHttpRequestAuthConfig config)
        {
            if (config.ContentType.HasValue)
            {
                if (config.ContentType == HttpRequestMimeTypes.CustomAccept)
                {
                    return config.CustomAcceptString;
                }
                else
                {
                    return config.ContentType.GetDescription();
                }
            }
            
            // Returning null in order that this value isn't overridden later in code
            return null;
        }
    }
}
