/*
 * Provides the shared pieces that request handlers build on: an authentication flag and helpers
 * that read the request body as text and deserialize it as JSON. Gzip-encoded bodies are
 * decompressed before decoding.
 */
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Utilities;
using System;
using System.Net;
using System.Text;
using System.IO.Compression;
using System.IO;

namespace Melvetor.Squid.Net.Server.Http.Handlers
{
  public abstract class SimpleHttpServerRequestHandlerBase
  {
    /// <summary>
    /// Defaults to true; the GET and POST handler constructors overwrite it with their requiresAuth
    /// argument.
    /// </summary>
    public bool RequiresAuthentication { get; set; } = true;

    protected byte[] DecompressGZip(Stream gzippedStream)
    {
      byte[] ungzippedData = null;
      // Disposing the GZipStream also disposes the stream it wraps, so the request input stream
      // cannot be read again afterwards.
      using (var decompressionStream = new GZipStream(gzippedStream, CompressionMode.Decompress))
      {
        using (MemoryStream msOutput = new MemoryStream())
        {
          decompressionStream.CopyTo(msOutput);
          ungzippedData = msOutput.ToArray();
        }
      }

      return ungzippedData;
    }

    protected Tin ExtractJsonBody<Tin>(HttpListenerContext context)
    {
      Tin resource = default(Tin);

      var body = ReadBody(context);

      resource = NewtonsoftSerialiser.Current.DeserializeObject<Tin>(body);

      return resource;
    }

    protected String ReadBody(HttpListenerContext context)
    {
      String body;
      // Gzip is detected only when a Content-Encoding header contains "gzip"; a missing header
      // gives null, which counts as false.
      if (context.Request.Headers.Count > 0 && (context.Request.Headers.Get("Content-Encoding")?.Contains("gzip") ?? false))
      {
        var ungzippedData = DecompressGZip(context.Request.InputStream);
        body = Encoding.UTF8.GetString(ungzippedData, 0, ungzippedData.Length);
      }
      else
      {
        // Reads as UTF-8 unless a byte order mark says otherwise; disposing the reader closes the
        // input stream, so the body can be read only once.
        using (var reader = new StreamReader(context.Request.InputStream))
        {
          body = reader.ReadToEnd();
        }
      }

      LogToOutputWindow("requestData: " + body);

      return body;
    }

    protected void LogToOutputWindow(String message)
    {
    }
  }
}
