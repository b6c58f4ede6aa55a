using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;

namespace Melvetor.Squid.Net.Server.Http.Handlers
{
  /// <summary>
  /// Carries routing data for one request: the decoded query string, the values matched by "{...}"
  /// route segments, and a copy of the request headers.
  /// </summary>
  public class SimpleHttpServerRequestData
  {
    public string PathParameter
    {
      get
      {
        // Returns null when the route has no placeholder segments or the path did not match in
        // length.
        return PathParameters.FirstOrDefault();
      }
    }
    public string QueryString { get; set; }
    public List<String> PathParameters { get; set; } = new List<string>();
    public String HandlerRoute { get; set; }
    public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

    public SimpleHttpServerRequestData(HttpListenerContext context, String route)
    {
      HandlerRoute = route;
      // Uri.Query keeps its leading '?', so the decoded value starts with it whenever a query is
      // present.
      QueryString = HttpUtility.UrlDecode(context.Request.Url.Query);
      PathParameters = ExtractPathParameters(context, route);
      // Any exception while copying headers is swallowed, which can leave Headers partly filled.
      try
      {
        foreach (string key in context.Request.Headers.AllKeys)
        {
          Headers[key] = context.Request.Headers[key];
        }
      }
      catch { }
    }

    /// <summary>
    /// Aligns the route with the tail of the request path and picks out the segments under "{...}"
    /// placeholders. Literal segments are not compared. For example, path "/api/v1/users/42" with
    /// route "/users/{id}" gives request parts [api,v1,users,42]. Skipping 2 keeps [users,42], and
    /// the "{id}" slot yields ["42"].
    /// </summary>
    protected List<String> ExtractPathParameters(HttpListenerContext context, String route)
    {
      List<String> pathParams = new List<string>();
      List<String> requestParts = context.Request.Url.AbsolutePath.Trim(new char[] { '/' }).Split(new char[] { '/' }).ToList();
      var routeParts = route.Trim(new char[] { '/' }).Split(new char[] { '/' });

      // If the path has fewer segments than the route, the skip count is negative and nothing is
      // skipped. The count check below then fails and an empty list is returned.
      requestParts = requestParts.Skip(requestParts.Count - routeParts.Length).Take(routeParts.Length).ToList();

      if (requestParts.Count == routeParts.Length)
      {
        for (int i = 0; i < routeParts.Length; i++)
        {
          var currentRoutePart = routeParts[i];
          if (currentRoutePart.StartsWith("{"))
          {
            pathParams.Add(requestParts[i]);
          }
        }
      }

      return pathParams;

    }
  }

  /// <summary>
  /// Adds the deserialized request body to the route data; the POST handler fills it after
  /// construction.
  /// </summary>
  public class SimpleHttpServerRequestData<T>: SimpleHttpServerRequestData
  {
    public T PostData { get; set; }

    public SimpleHttpServerRequestData(HttpListenerContext context, String route) : base(context, route)
    {
    }
  }
}
