/*
 * Answers JSON requests without reading a request body. Each request is wrapped in a
 * SimpleHttpServerRequestData holding path parameters, query and headers, then passed to
 * RequestProcessor. The returned SimpleHttpServerHandlerResponse sets the status, headers and
 * body. Headers are written in two layers: first the per-instance set built once in the
 * constructor, then the per-response headers, which replace any entry with the same name.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Lite.Utilities;

namespace Melvetor.Squid.Net.Server.Http.Handlers
{
  public class SimpleHttpServerGetJsonRequestHandler<Tout> : SimpleHttpServerRequestHandlerBase, ISimpleHttpServerRequestHandler
  {
    public Func<SimpleHttpServerRequestData, SimpleHttpServerHandlerResponse<Tout>> RequestProcessor { get; set; }

    /// <summary>
    /// Starts with the JSON content type; the constructor's custom headers are merged in, and the
    /// result is reused for every request this instance serves.
    /// </summary>
    private Dictionary<string, string> _responseHeaders { get; set; } = new Dictionary<string, string>()
      {
        { "Content-Type", "application/json; charset=utf-8" }
      };

    public SimpleHttpServerGetJsonRequestHandler(Func<SimpleHttpServerRequestData, SimpleHttpServerHandlerResponse<Tout>> requestProcessor, Dictionary<string,string> customResponseHeaders = null, bool requiresAuth = true)
    {
      RequestProcessor = requestProcessor;
      RequiresAuthentication = requiresAuth;

      if (customResponseHeaders != null)
      {
        foreach (var header in customResponseHeaders)
        {
          // A custom header with the same key, for example Content-Type, replaces the default
          // instead of throwing on a duplicate Add.
          if (_responseHeaders.ContainsKey(header.Key))
          {
            _responseHeaders[header.Key] = header.Value;
          }
          else
          {
            _responseHeaders.Add(header.Key, header.Value);
          }
        }
      }
    }

    public void HandleRequest(HttpListenerContext context, String route)
    {
      var requestData = new SimpleHttpServerRequestData(context, route);
      // A null processor or a null response falls through to a 500 status and an empty body.
      SimpleHttpServerHandlerResponse<Tout> response = RequestProcessor?.Invoke(requestData);

      // The status is set before anything is written, because HttpListenerResponse sends its
      // headers once the output stream is written to.
      context.Response.StatusCode = (Int32)(response?.ResponseCode ?? HttpStatusCode.InternalServerError);

      foreach (var header in _responseHeaders)
      {
        context.Response.AddHeader(header.Key, header.Value);
      }

      // Response headers are applied after the instance headers, so a handler can override a
      // constructor header for a single reply.
      if (response != null && response.ResponseHeaders != null)
      {
        foreach (KeyValuePair<string, string> hdr in response.ResponseHeaders)
        {
          AddOrUpdateHeader(context.Response, hdr.Key, hdr.Value.ToString());
        }
      }

      if (response != null && response.ResponseData != null)
      {
        // Only ResponseData is serialized, not the response wrapper; a null ResponseData leaves
        // the body empty while the status is still sent.
        var httpResponseData = Encoding.UTF8.GetBytes(NewtonsoftSerialiser.Current.SerializeObject(response.ResponseData));
        context.Response.OutputStream.Write(httpResponseData, 0, httpResponseData.Length);
      }
    }

    private void AddOrUpdateHeader(HttpListenerResponse response, String key, String value)
    {
      if (response.Headers[key] != null)
      {
        response.Headers[key] = value;
      }
      else
      {
        response.AddHeader(key, value);
      }
    }
  }
}
