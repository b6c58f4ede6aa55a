/*
 * Tests for an HTTP server and its clients, run against each other over loopback. Each test picks
 * a free port, starts a SimpleHttpServer with route handlers, and sends requests with the typed
 * client, the untyped client or a plain HttpClient. It then asserts on status codes, response
 * types, bodies and headers. The server is released at the end of each test, through a using block
 * or by Stop in a finally block, so ports and listeners do not leak between tests. The areas
 * covered are JSON posting, GET route parameters and headers, gzip bodies, server authentication,
 * client auth kinds, and the retry behaviour of RequestWithRetryAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Net.Client.Http;
using Melvetor.Squid.Net.Client.Http.Config;
using Melvetor.Squid.Net.Server.Http;
using Melvetor.Squid.Net.Server.Http.Handlers;
using Newtonsoft.Json.Linq;
using RestSharp;
using Xunit;
using static Squid.Tests.TestSupport;

namespace Squid.Tests
{
    public class HttpTests
    {
        /// <summary>
        /// Request body sent by the typed client; the handlers read its Sku and Quantity.
        /// </summary>
        public class Order
        {
            public string Sku { get; set; }
            public int Quantity { get; set; }
        }

        /// <summary>
        /// Reply body built by the handlers; the test asserts on its fields after deserialisation.
        /// </summary>
        public class Receipt
        {
            public string Sku { get; set; }
            public int Total { get; set; }
        }

        /// <summary>
        /// Each handler is registered with its route and HTTP method before Start is called.
        /// Callers wrap the returned server in a using block, or stop it themselves.
        /// </summary>
        private static SimpleHttpServer StartServer(int port, params (string Route, ISimpleHttpServerRequestHandler Handler, string Method)[] handlers)
        {
            var server = new SimpleHttpServer(port, NewLog());
            foreach (var handler in handlers)
            {
                server.RegisterRequestHandler(handler.Route, handler.Handler, handler.Method);
            }

            server.Start();
            return server;
        }

        /// <summary>
        /// Builds a client config for the local server: POST by default and a 5 s timeout. The
        /// routes given to HttpRequestExtras carry no leading slash.
        /// </summary>
        private static HttpRequestConfig Config(int port, Method method = Method.POST) => new HttpRequestConfig { Url = $"http://127.0.0.1:{port}/", HttpMethod = method, TimeoutMs = 5000 };

        [Fact]
        public async Task TypedClientPostsJsonToServerHandlerAndReadsTypedReply()
        {
            var port = FreeTcpPort();
            // The handler doubles the posted quantity, so Quantity 3 comes back as Total 6, as
            // checked below.
            var handler = new SimpleHttpServerPostJsonRequestHandler<Order, Receipt>(
                data => new SimpleHttpServerHandlerResponse<Receipt>(new Receipt { Sku = data.PostData.Sku, Total = data.PostData.Quantity * 2 }), requiresAuth: false);
            using (StartServer(port, ("orders", handler, "POST")))
            {
                var client = new HttpRequestClientFactory(NewLog()).CreateClient<Order, Receipt>(Config(port));
                var response = await client.SendAsync(new Order { Sku = "A1", Quantity = 3 }, new HttpRequestExtras("orders"));

                Assert.Equal(HttpRequestClientResponseType.Success, response.ResponseType);
                Assert.Equal("A1", response.ResponseObject.Sku);
                Assert.Equal(6, response.ResponseObject.Total);
            }
        }

        [Fact]
        public async Task GetHandlerSeesRouteParameterQueryAndHeaders_MethodFilterAndUnknownRoute()
        {
            var port = FreeTcpPort();
            SimpleHttpServerRequestData seen = null;
            // The handler copies the request data into seen so the assertions after the call can
            // inspect what the server parsed.
            var get = new SimpleHttpServerGetJsonRequestHandler<string>(data => { seen = data; return new SimpleHttpServerHandlerResponse<string>("item " + data.PathParameter); }, requiresAuth: false);
            using (StartServer(port, ("items/{id}/detail", get, "GET")))
            {
                var config = Config(port, Method.GET);
                // Extra headers are given as "Name: value" strings; the handler should see
                // X-Station with the value 7.
                config.AdditionalHeaders = new List<string> { "X-Station: 7" };
                var client = new HttpRequestClient(config, NewLog());
                // The id segment 42 fills the {id} placeholder, and the query pair q = "a b"
                // reaches the handler unencoded, as the assertions below show.
                var response = await client.SendAsync("", new HttpRequestExtras("items/42/detail", "q", "a b", true));

                Assert.Equal(HttpRequestClientResponseType.Successful, response.ResponseType);
                // The handler's string reply is serialised as JSON, so the raw body keeps its
                // quotes.
                Assert.Equal("\"item 42\"", response.ResponseString);
                Assert.Equal(new[] { "42" }, seen.PathParameters);
                Assert.Equal("?q=a b", seen.QueryString);
                Assert.Equal("7", seen.Headers["X-Station"]);

                // The handler takes GET only; an unknown route is not found.
                var post = await client.SendAsync("{}", new HttpRequestExtras("items/42/detail").SetHttpMethod(Method.POST));
                // Because the route is registered for GET, a POST gets 405 and the client reports
                // it as an Error response.
                Assert.Equal(HttpStatusCode.MethodNotAllowed, post.ResponseCode);
                Assert.Equal(HttpRequestClientResponseType.Error, post.ResponseType);
                // "items/42" has only two segments, so it does not match the three-segment
                // template and gets 404.
                var missing = await client.SendAsync("", new HttpRequestExtras("items/42"));
                Assert.Equal(HttpStatusCode.NotFound, missing.ResponseCode);
            }
        }

        [Fact]
        public async Task PostHandlerReadsGzipBody_AnyMethodWithStar_SendsTheResponseHeaders()
        {
            var port = FreeTcpPort();
            // The handler returns the quantity as an int body and echoes the Sku back as the X-Sku
            // response header.
            var handler = new SimpleHttpServerPostJsonRequestHandler<Order, int>(data => new SimpleHttpServerHandlerResponse<int>(data.PostData.Quantity, new Dictionary<string, string> { { "X-Sku", data.PostData.Sku } }), requiresAuth: false);
            // The "*" method lets the handler accept the PUT sent below.
            using (StartServer(port, ("SetGpi", handler, "*")))
            using (var http = new HttpClient())
            {
                var zipped = new MemoryStream();
                // The gzip stream must be disposed before ToArray so that its final block is
                // written. leaveOpen keeps the underlying MemoryStream usable afterwards.
                using (var gzip = new GZipStream(zipped, CompressionMode.Compress, true))
                {
                    var json = Encoding.UTF8.GetBytes("{\"Sku\":\"B\",\"Quantity\":9}");
                    gzip.Write(json, 0, json.Length);
                }

                var content = new ByteArrayContent(zipped.ToArray());
                // The Content-Encoding header tells the server to decompress the body; the reply
                // of 9 shows the JSON was read.
                content.Headers.ContentEncoding.Add("gzip");
                var reply = await http.PutAsync($"http://127.0.0.1:{port}/SetGpi", content);

                Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
                Assert.Equal("9", await reply.Content.ReadAsStringAsync());
                Assert.Equal(new[] { "B" }, reply.Headers.GetValues("X-Sku"));
            }
        }

        [Fact]
        public async Task ServerWithAuthenticationRejectsHandlerRequestsWithoutCredentials()
        {
            var port = FreeTcpPort();
            var server = new SimpleHttpServer(port, NewLog(), true);
            server.SetAuthentication(SimpleHttpServerAuthType.Basic, "op", "pw");
            // This handler is registered without requiresAuth: false, so it needs credentials and
            // an anonymous call gets 401.
            server.RegisterRequestHandler("secure", new SimpleHttpServerGetJsonRequestHandler<bool>(data => new SimpleHttpServerHandlerResponse<bool>(true)));
            // This route is exempt from the server's Basic authentication, so an anonymous call
            // gets 200.
            server.RegisterRequestHandler("open", new SimpleHttpServerGetJsonRequestHandler<bool>(data => new SimpleHttpServerHandlerResponse<bool>(true), requiresAuth: false));
            server.Start();
            try
            {
                var anonymous = new HttpRequestClient(Config(port, Method.GET), NewLog());
                Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.SendAsync("", new HttpRequestExtras("secure"))).ResponseCode);
                Assert.Equal(HttpStatusCode.OK, (await anonymous.SendAsync("", new HttpRequestExtras("open"))).ResponseCode);

                var config = Config(port, Method.GET);
                config.AuthorizationType = HttpRequestAuthType.BASIC;
                config.AuthorizationConfig = new BasicHttpRequestAuthConfig { Username = "op", Password = "pw" };
                // With the matching Basic credentials, the protected route answers 200.
                Assert.Equal(HttpStatusCode.OK, (await new HttpRequestClient(config, NewLog()).SendAsync("", new HttpRequestExtras("secure"))).ResponseCode);
            }
            finally
            {
                // The server is not in a using block, so it is stopped in finally even when an
                // assertion fails.
                server.Stop();
            }
        }

        /// <summary>
        /// Each row holds an auth type, its config and the expected echo. The echo is a set of
        /// "name=value" parts joined by ';', where name is a request header, or "query" for the
        /// query string.
        /// </summary>
        public static IEnumerable<object[]> AuthKinds()
        {
            yield return new object[] { HttpRequestAuthType.BASIC, new BasicHttpRequestAuthConfig { Username = "u", Password = "p" }, "Authorization=Basic dTpw" };
            yield return new object[] { HttpRequestAuthType.Token, new TokenHttpRequestAuthConfig { Token = "t1" }, "Authorization=Bearer t1" };
            yield return new object[] { HttpRequestAuthType.APIKey, new ApiKeyAuthConfig { ApiKey = "k1" }, "X-API-Key=k1" };
            yield return new object[] { HttpRequestAuthType.SOAP, new SoapAuthConfig { Username = "u", Password = "p", CustomParameters = { ["SOAPAction"] = "Ping" } }, "Authorization=Basic dTpw;SOAPAction=Ping" };
            yield return new object[] { HttpRequestAuthType.OAuth2Authorization, new OAuth2HttpRequestAuthConfig { Token = "o2" }, "Authorization=Bearer o2" };
            // OAuth2Token puts the token into the query string rather than into a header.
            yield return new object[] { HttpRequestAuthType.OAuth2Token, new OAuth2HttpRequestAuthConfig { Token = "o2" }, "query=?oauth_token=o2" };
            // Only the start of the OAuth1 header is fixed, so the test checks a prefix and then
            // looks for the signature separately.
            yield return new object[] { HttpRequestAuthType.OAuth1, new OAuth1HttpRequestAuthConfig { ConsumerKey = "ck", ConsumerSecret = "cs", AccessToken = "at", AccessTokenSecret = "as" }, "Authorization=OAuth " };
            // The authenticator fetches its token from the same server (JSON config read as a JObject).
            yield return new object[] { HttpRequestAuthType.ClientCredentials, JObject.FromObject(new { AuthUrl = "{base}token", ClientId = "id", ClientSecret = "secret" }), "Authorization=Bearer tok-id" };
        }

        [Theory]
        [MemberData(nameof(AuthKinds))]
        public async Task EachAuthKindSetsItsCredentialsOnTheRequest(HttpRequestAuthType authType, object authConfig, string expected)
        {
            var port = FreeTcpPort();
            // The reply is built from the expected text itself. For SOAP, "Authorization=Basic
            // dTpw;SOAPAction=Ping" yields the names Authorization and SOAPAction, and the handler
            // echoes both header values joined by ';'. A missing header echoes as an empty value.
            var echo = new SimpleHttpServerGetJsonRequestHandler<string>(data => new SimpleHttpServerHandlerResponse<string>(
                string.Join(";", expected.Split(';').Select(part => part.Split('=')[0]).Select(name => name == "query" ? "query=" + data.QueryString : $"{name}={(data.Headers.TryGetValue(name, out var v) ? v : "")}"))), requiresAuth: false);
            // The token endpoint answers with "tok-" plus the posted client_id, so ClientId "id"
            // yields the bearer token "tok-id".
            var token = new SimpleHttpServerPostJsonRequestHandler<JObject, object>(data => new SimpleHttpServerHandlerResponse<object>(new { access_token = "tok-" + data.PostData["client_id"], expires_in = 3600 }), requiresAuth: false);
            using (StartServer(port, ("echo", echo, "GET"), ("token", token, "POST")))
            {
                var config = Config(port, Method.GET);
                config.AuthorizationType = authType;
                // For ClientCredentials, {base} is replaced with the client's base URL, so AuthUrl
                // points at this server's token route.
                config.AuthorizationConfig = authConfig is JObject json ? JObject.Parse(json.ToString().Replace("{base}", config.Url)) : authConfig;
                var response = await new HttpRequestClient(config, NewLog()).SendAsync("", new HttpRequestExtras("echo"));

                Assert.Equal(HttpRequestClientResponseType.Success, response.ResponseType);
                if (authType == HttpRequestAuthType.OAuth1)
                {
                    // The whole response is a JSON string, so the expected prefix follows an
                    // opening quote.
                    Assert.StartsWith("\"" + expected, response.ResponseString);
                    Assert.Contains("oauth_signature", response.ResponseString);
                }
                else
                {
                    Assert.Equal("\"" + expected + "\"", response.ResponseString);
                }
            }
        }

        [Fact]
        public async Task RequestWithRetryRetriesOn429ThenSucceeds_AndUnexpectedBodyIsAnError()
        {
            var port = FreeTcpPort();
            var calls = 0;
            // The first call gets 429 with no body, and every later call gets a Receipt.
            var handler = new SimpleHttpServerGetJsonRequestHandler<Receipt>(data => Interlocked.Increment(ref calls) == 1
                ? new SimpleHttpServerHandlerResponse<Receipt>(null, (HttpStatusCode)429)
                : new SimpleHttpServerHandlerResponse<Receipt>(new Receipt { Sku = "C", Total = 5 }), requiresAuth: false);
            using (StartServer(port, ("busy", handler, "*")))
            {
                var client = new HttpRequestClient(Config(port, Method.GET), NewLog());
                var result = await client.RequestWithRetryAsync<Receipt>(new HttpRequestExtras("busy"), NewLog(), backoffDelayMs: 50);

                Assert.True(result.IsSuccess);
                Assert.Equal(5, result.ReturnValue.Total);
                // Two calls were made: the 429 and the successful retry.
                Assert.Equal(2, calls);

                // An expected body that the reply does not match is an error, not retried.
                var extras = new HttpRequestExtras("busy").SetExpectedResponse(HttpStatusCode.OK, "{\"Sku\":\"other\"}");
                // This is the third call. The body does not match the expected one, and the count
                // stays at 3, so the mismatch was not retried.
                var mismatch = await client.RequestWithRetryAsync(extras, NewLog(), backoffDelayMs: 50);
                Assert.False(mismatch.IsSuccess);
                Assert.Equal(3, calls);
                Assert.Equal("{\"Sku\":\"other\"}", mismatch.Response.ErrorResponse.ExpectedResponse);
            }
        }

        [Fact]
        public async Task RequestWithRetryRetriesAfterConnectionFailureUntilServerAnswers_AndGivesUpAtTheLimit()
        {
            var port = FreeTcpPort();
            var client = new HttpRequestClient(Config(port, Method.GET), NewLog());
            var handler = new SimpleHttpServerGetJsonRequestHandler<int>(data => new SimpleHttpServerHandlerResponse<int>(7), requiresAuth: false);

            // Nothing is listening on the port yet, so both attempts fail to connect and the
            // connection error is surfaced as a WebException.
            var failed = await client.RequestWithRetryAsync<int>(new HttpRequestExtras("late"), NewLog(), backoffDelayMs: 50, maxRetries: 2);
            Assert.False(failed.IsSuccess);
            Assert.IsType<WebException>(failed.Exception);

            SimpleHttpServer server = null;
            // The server starts about 300 ms after this point. The 600 ms backoff with three
            // retries lets a later attempt reach it.
            var starter = Task.Delay(300).ContinueWith(t => server = StartServer(port, ("late", handler, "GET")));
            try
            {
                var result = await client.RequestWithRetryAsync<int>(new HttpRequestExtras("late"), NewLog(), backoffDelayMs: 600, maxRetries: 3);
                Assert.True(result.IsSuccess);
                Assert.Equal(7, result.ReturnValue);
            }
            finally
            {
                // Awaiting the starter guarantees that server has been assigned before it is
                // stopped, even when the test failed.
                await starter;
                server?.Stop();
            }
        }

        [Fact]
        public async Task RedirectThatCannotBeFollowedIsRetried()
        {
            var port = FreeTcpPort();
            var calls = 0;
            // The increment runs before the status argument is evaluated, so on the first call
            // calls is already 1 and the reply is 300 with "moved". Later calls get 200 with
            // "here".
            var handler = new SimpleHttpServerGetJsonRequestHandler<string>(data => new SimpleHttpServerHandlerResponse<string>(Interlocked.Increment(ref calls) == 1 ? "moved" : "here", calls == 1 ? HttpStatusCode.MultipleChoices : HttpStatusCode.OK), requiresAuth: false);
            using (StartServer(port, ("moving", handler, "GET")))
            {
                var client = new HttpRequestClient(Config(port, Method.GET), NewLog());
                // A single send does not follow the 300 reply; it reports it as RedirectResponse.
                Assert.Equal(HttpRequestClientResponseType.RedirectResponse, (await client.SendAsync("", new HttpRequestExtras("moving"))).ResponseType);

                // The retry repeats the request, and the second call gets 200 with "here".
                var result = await client.RequestWithRetryAsync<string>(new HttpRequestExtras("moving"), NewLog(), backoffDelayMs: 50);
                Assert.True(result.IsSuccess);
                Assert.Equal("here", result.ReturnValue);
            }
        }
    }
}
