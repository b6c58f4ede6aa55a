/*
 * Handles JSON requests by deserializing the raw body into Tin and passing only that value to
 * RequestProcessor. Gzip decoding, route data and headers are not involved. The status code comes
 * from the response, or 500 when there is none. Content-Type is fixed to JSON.
 */
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Lite.Utilities;
using Melvetor.Squid.Net.Server.Http.Handlers;
using System;
using System.Net;
using System.Text;

namespace Melvetor.Squid.Net.Server.Http
{
    [Obsolete("Replaced in favour of the newer SimpleHttpServerGetJsonRequestHandler/SimpleHttpServerPostJsonRequestHandler implementations which better handle GET/POST requests and pass additional route information along with the payload to the request handler for processing")]
    public class SimpleHttpServerJsonRequestHandler<Tin, Tout> : SimpleHttpServerRequestHandlerBase, ISimpleHttpServerRequestHandler
    {
        public Func<Tin, SimpleHttpServerHandlerResponse<Tout>> RequestProcessor { get; set; }

        public SimpleHttpServerJsonRequestHandler(Func<Tin, SimpleHttpServerHandlerResponse<Tout>> requestProcessor)
        {
            RequestProcessor = requestProcessor;
        }

        public void HandleRequest(HttpListenerContext context, String route)
        {
            Tin incomingData = default(Tin);

            // The body is read directly as text, so a gzip-encoded request would reach the
            // deserializer still compressed.
            using (var reader = new System.IO.StreamReader(context.Request.InputStream))
            {
                var input = reader.ReadToEnd();
                incomingData = NewtonsoftSerialiser.Current.DeserializeObject<Tin>(input);
            }

            SimpleHttpServerHandlerResponse<Tout> response = RequestProcessor?.Invoke(incomingData);

            context.Response.StatusCode = (Int32)(response?.ResponseCode ?? HttpStatusCode.InternalServerError);

            context.Response.AddHeader("Content-Type", "application/json; charset=utf-8");

            // The null check is on ResponseData, but the whole response object is serialized, not
            // just ResponseData.
            if (response != null && response.ResponseData != null)
            {
                var responseData = Encoding.UTF8.GetBytes(NewtonsoftSerialiser.Current.SerializeObject(response));
                context.Response.OutputStream.Write(responseData, 0, responseData.Length);
            }
        }
    }
}
