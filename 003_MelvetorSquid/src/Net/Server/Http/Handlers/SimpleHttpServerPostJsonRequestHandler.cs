/*
 * Handles an HTTP request with a JSON body. The body is read into Tin and passed, with the context
 * and route, to RequestProcessor. The processor's Tout data is serialized back as UTF-8 JSON.
 * Handler header defaults are written first, then the processor's response headers replace them by
 * name.
 */
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Lite.Utilities;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Melvetor.Squid.Net.Server.Http.Handlers
{
  public class SimpleHttpServerPostJsonRequestHandler<Tin, Tout> : SimpleHttpServerRequestHandlerBase, ISimpleHttpServerRequestHandler
  {
    public Func<SimpleHttpServerRequestData<Tin>, SimpleHttpServerHandlerResponse<Tout>> RequestProcessor { get; set; }

    /// <summary>
    /// Starts with a JSON content type; constructor entries with the same key replace it, and other
    /// keys are appended.
    /// </summary>
    private Dictionary<string, string> _responseHeaders { get; set; } = new Dictionary<string, string>()
      {
        { "Content-Type", "application/json; charset=utf-8" }
      };

    public SimpleHttpServerPostJsonRequestHandler(Func<SimpleHttpServerRequestData<Tin>, SimpleHttpServerHandlerResponse<Tout>> requestProcessor, Dictionary<string, string> customResponseHeaders = null, bool requiresAuth = true)
    {
      RequestProcessor = requestProcessor;
      RequiresAuthentication = requiresAuth;

      // A null dictionary keeps only the Content-Type default.
      if (customResponseHeaders != null)
      {
        foreach (var header in customResponseHeaders)
        {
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
      var requestData = new SimpleHttpServerRequestData<Tin>(context, route)
      {
        PostData = ExtractJsonBody<Tin>(context)
      };

      // A null processor gives a null response, which becomes status 500 with no body.
      SimpleHttpServerHandlerResponse<Tout> response = RequestProcessor?.Invoke(requestData);

      context.Response.StatusCode = (Int32)(response?.ResponseCode ?? HttpStatusCode.InternalServerError);

      foreach (var header in _responseHeaders)
      {
        context.Response.AddHeader(header.Key, header.Value);
      }

      if (response != null && response.ResponseHeaders != null)
      {
        foreach (KeyValuePair<string, string> hdr in response.ResponseHeaders)
        {
          // The indexer overwrites any same-named header added above, so per-response values take
          // precedence.
          context.Response.Headers[hdr.Key] = hdr.Value;
        }
      }

      // The body is written only when there is data, so a status-only response sends an empty
      // body.
      if (response != null && response.ResponseData != null)
      {
        var responseData = Encoding.UTF8.GetBytes(NewtonsoftSerialiser.Current.SerializeObject(response.ResponseData));
        context.Response.OutputStream.Write(responseData, 0, responseData.Length);
      }
    }
  }
}
