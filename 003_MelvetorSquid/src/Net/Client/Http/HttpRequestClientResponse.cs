/*
 * Wraps the result of an HTTP client call. ResponseType marks it Success, Error or Retry, and the
 * wrapper carries the status code, raw body and headers. Error results also carry an
 * HttpRequestClientError with the payload, the expected response and the actual response. Each
 * static factory sets only the fields for its case, and the generic subclass adds the body
 * deserialized into T.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Utilities;
using Melvetor.Squid.Net.Client.Http.Config;

namespace Melvetor.Squid.Net.Client.Http
{
    public class HttpRequestClientResponse<T> : HttpRequestClientResponse {
        public T ResponseObject { get; set; }

        /// <summary>
        /// Copies every base field except ResponseHeaders, then deserializes ResponseString. An
        /// empty body or any parse failure leaves ResponseObject as default(T) instead of throwing,
        /// so only ResponseString tells the two apart.
        /// </summary>
        public static HttpRequestClientResponse<T> FromHttpRequestClientResponse<T>(HttpRequestClientResponse response) {
            var ret =  new HttpRequestClientResponse<T>(){
                ResponseString = response.ResponseString,
                ResponseCode = response.ResponseCode,
                ResponseType = response.ResponseType,
                ErrorResponse = response.ErrorResponse,
            };

            if (!string.IsNullOrEmpty(response.ResponseString))
            {
                try
                {
                    ret.ResponseObject = NewtonsoftSerialiser.Current.DeserializeObject<T>(response.ResponseString);
                }
                catch (Exception)
                {
                    ret.ResponseObject = default(T);
                }

            }
            else
            {
                ret.ResponseObject = default(T);
            }

            return ret;
        }

        /// <summary>
        /// The new modifier hides the base Error, so calling it through the generic type returns
        /// the typed response.
        /// </summary>
        public static new HttpRequestClientResponse<T> Error(HttpStatusCode responseCode, HttpRequestClientError errObj) {
            return new HttpRequestClientResponse<T>(){
                ResponseType = HttpRequestClientResponseType.Error,
                ResponseCode = responseCode,
                ErrorResponse = errObj
            };
        }


    }

    public class HttpRequestClientResponse
    {
        public string ResponseString { get; set; }
        public HttpStatusCode ResponseCode { get; set; }
        public HttpRequestClientResponseType ResponseType { get; set; }
        public HttpRequestClientError ErrorResponse { get; set; }
        public IList<Parameter> ResponseHeaders { get; set; }

        public static HttpRequestClientResponse Success(HttpStatusCode responseCode, string responseString, IList<Parameter> responseHeaders) {
            return new HttpRequestClientResponse(){
                ResponseType = HttpRequestClientResponseType.Success,
                ResponseCode = responseCode,
                ResponseString = responseString,
                ResponseHeaders = responseHeaders
            };
        }

        public static HttpRequestClientResponse Error(HttpStatusCode responseCode, HttpRequestClientError errObj) {
            return new HttpRequestClientResponse(){
                ResponseType = HttpRequestClientResponseType.Error,
                ResponseCode = responseCode,
                ErrorResponse = errObj
            };
        }

        /// <summary>
        /// Carries only the Retry marker; ResponseCode keeps its default value and the body stays
        /// null.
        /// </summary>
        public static HttpRequestClientResponse Retry() {
            return new HttpRequestClientResponse(){
                ResponseType = HttpRequestClientResponseType.Retry,
            };
        }
    }

    /// <summary>
    /// Details attached to an Error response; all three fields are free-form strings.
    /// </summary>
    public class HttpRequestClientError {
        public string Payload { get; set; }
        public string ExpectedResponse { get; set; }
        public string ActualResponse { get;set; }
    }
}
