using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Logging.Contract;

namespace Melvetor.Squid.Net.Server.Http
{
    /// <summary>
    /// HttpListener that hands each request to the handler registered for its route and method.
    /// A route is matched segment by segment ({name} matches any one segment) and "*" as method
    /// matches any method. With requireAuthentication, a handler that requires authentication is
    /// only reached by a request carrying the credentials set with SetAuthentication (none set:
    /// rejected with 401).
    /// </summary>
    public class SimpleHttpServer : IDisposable
    {
        private readonly int _port;
        private readonly ILogService _logService;
        private readonly bool _requireAuthentication;
        private readonly bool _useLocalHost;
        private readonly List<Registration> _registrations = new List<Registration>();
        private HttpListener _listener;

        private SimpleHttpServerAuthType _authType = SimpleHttpServerAuthType.None;
        private string _tokenOrUsername;
        private string _password;

        private class Registration
        {
            public string Route;
            public string[] Segments;
            public string Method;
            public ISimpleHttpServerRequestHandler Handler;
        }

        /// <param name="port">The port to listen on</param>
        /// <param name="logService">Logs failed requests</param>
        /// <param name="requireAuthentication">Check credentials for handlers that require authentication</param>
        /// <param name="useLocalHost">Listen on localhost only, else on every interface</param>
        public SimpleHttpServer(int port, ILogService logService, bool requireAuthentication = false, bool useLocalHost = true)
        {
            _port = port;
            _logService = logService;
            _requireAuthentication = requireAuthentication;
            _useLocalHost = useLocalHost;
        }

        /// <summary>
        /// Sets the credentials requests must carry: Token, an "Authorization" header of the token
        /// (or "Bearer " and the token); Basic, an "Authorization: Basic" header of
        /// username:password.
        /// </summary>
        public void SetAuthentication(SimpleHttpServerAuthType authType, string tokenOrUsername, string password = null)
        {
            _authType = authType;
            _tokenOrUsername = tokenOrUsername;
            _password = password;
        }

        /// <summary>
        /// Registers the handler for the route (segments separated by "/", "{name}" for a
        /// parameter) and method ("*" for any). The first matching registration wins.
        /// </summary>
        public void RegisterRequestHandler(string route, ISimpleHttpServerRequestHandler handler, string method = "*")
        {
            lock (_registrations)
            {
                _registrations.Add(new Registration { Route = route, Segments = SplitPath(route), Method = method, Handler = handler });
            }
        }

        /// <summary>
        /// Starts listening; requests are served on pool threads.
        /// </summary>
        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(_useLocalHost ? $"http://localhost:{_port}/" : $"http://+:{_port}/");
            if (_useLocalHost)
            {
                _listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
            }

            _listener.Start();
            _ = ListenAsync(_listener);
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null && listener.IsListening)
            {
                listener.Stop();
                listener.Close();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task ListenAsync(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // Stopped.
                    return;
                }

                _ = Task.Run(() => HandleContext(context));
            }
        }

        private void HandleContext(HttpListenerContext context)
        {
            try
            {
                var segments = SplitPath(context.Request.Url.AbsolutePath);
                List<Registration> routeMatches;
                lock (_registrations)
                {
                    routeMatches = _registrations.Where(r => RouteMatches(r.Segments, segments)).ToList();
                }

                var registration = routeMatches.FirstOrDefault(r => r.Method == "*" || string.Equals(r.Method, context.Request.HttpMethod, StringComparison.OrdinalIgnoreCase));
                if (registration == null)
                {
                    context.Response.StatusCode = (int)(routeMatches.Count > 0 ? HttpStatusCode.MethodNotAllowed : HttpStatusCode.NotFound);
                }
                else if (_requireAuthentication && registration.Handler.RequiresAuthentication && !IsAuthenticated(context.Request))
                {
                    context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                }
                else
                {
                    registration.Handler.HandleRequest(context, registration.Route);
                }
            }
            catch (Exception e)
            {
                _logService?.LogMessage($"SimpleHttpServer: error handling '{context.Request.HttpMethod} {context.Request.Url}'", ErrorLevel.Error, e);
                try
                {
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                catch (Exception)
                {
                    // The reply had already started.
                }
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The client went away.
                }
            }
        }

        private bool IsAuthenticated(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (string.IsNullOrEmpty(header))
            {
                return false;
            }

            switch (_authType)
            {
                case SimpleHttpServerAuthType.Token:
                    return header == _tokenOrUsername || header == "Bearer " + _tokenOrUsername;
                case SimpleHttpServerAuthType.Basic:
                    return header == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_tokenOrUsername}:{_password}"));
                default:
                    return false;
            }
        }

        private static bool RouteMatches(string[] route, string[] path)
        {
            if (route.Length != path.Length)
            {
                return false;
            }

            for (var i = 0; i < route.Length; i++)
            {
                if (!route[i].StartsWith("{") && !string.Equals(route[i], Uri.UnescapeDataString(path[i]), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        private static string[] SplitPath(string path)
        {
            return path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
