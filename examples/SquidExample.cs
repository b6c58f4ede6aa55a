/*
 * Starts a SimpleHttpServer on a free local port with one unauthenticated POST route, labels,
 * whose JSON handler answers a LabelRequest with a LabelReply. It calls that route through a typed
 * HttpRequestClient, printing the reply, then prints what the client reports for a route that has
 * no handler. After the server is disposed, a GS1 element string is split into its fields by
 * Gs1BarcodeParser.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Lite.Utilities;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Melvetor.Squid.Net.Client.Http;
using Melvetor.Squid.Net.Client.Http.Config;
using Melvetor.Squid.Net.Server.Http;
using Melvetor.Squid.Net.Server.Http.Handlers;
using Melvetor.Squid.Parsers.Gs1;
using RestSharp;

namespace Examples
{
    /// <summary>
    /// Melvetor.Squid: a JSON route on a SimpleHttpServer (127.0.0.1) called through an
    /// HttpRequestClient, then a GS1 barcode split by the GS1 parser.
    /// </summary>
    public static class SquidExample
    {
        /// <summary>
        /// What the client posts.
        /// </summary>
        public class LabelRequest
        {
            public string Sku { get; set; }
            public int Quantity { get; set; }
        }

        /// <summary>
        /// What the route answers.
        /// </summary>
        public class LabelReply
        {
            public string Sku { get; set; }
            public int LabelsQueued { get; set; }
        }

        public static async Task RunAsync()
        {
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetLoggingService();
            using (var container = builder.Build())
            {
                var log = container.Resolve<ILogService>();
                var port = Program.FreePort();
                using (var server = new SimpleHttpServer(port, log))
                {
                    // The handler echoes the SKU and doubles the quantity: the request below with
                    // Quantity 3 gets LabelsQueued 6.
                    server.RegisterRequestHandler("labels", new SimpleHttpServerPostJsonRequestHandler<LabelRequest, LabelReply>(
                        data => new SimpleHttpServerHandlerResponse<LabelReply>(new LabelReply { Sku = data.PostData.Sku, LabelsQueued = data.PostData.Quantity * 2 }),
                        requiresAuth: false), "POST");
                    server.Start();

                    // The base URL ends in a slash and the route name comes from
                    // HttpRequestExtras, so the request reaches .../labels, as the printed URL
                    // shows.
                    var config = new HttpRequestConfig { Url = $"http://127.0.0.1:{port}/", HttpMethod = Method.POST, TimeoutMs = 5000 };
                    var client = new HttpRequestClientFactory(log).CreateClient<LabelRequest, LabelReply>(config);
                    var response = await client.SendAsync(new LabelRequest { Sku = "SKU-0001", Quantity = 3 }, new HttpRequestExtras("labels"));
                    Console.WriteLine($"POST {config.Url}labels -> {response.ResponseType} ({(int)response.ResponseCode}): {NewtonsoftSerialiser.Current.SerializeObject(response.ResponseObject)}");

                    // No handler is registered under nowhere, so this prints the response type and
                    // status code the client gives back for an unknown route.
                    var missing = await client.SendAsync(new LabelRequest(), new HttpRequestExtras("nowhere"));
                    Console.WriteLine($"POST {config.Url}nowhere -> {missing.ResponseType} ({(int)missing.ResponseCode})");
                }
            }

            // After the ]C1 symbology prefix come AI 01 with fourteen digits and AI 17 with six.
            // AI 10 carries the variable-length LOT-7, ended by a group separator, and AI 21
            // carries SN1.
            var barcode = "]C101095011010209171725123110LOT-7" + Gs1BarcodeParser.GroupSeparator + "21SN1";
            // The separator is swapped for '|' only in the printed copy; the parser gets the
            // original string.
            Console.WriteLine("GS1 barcode " + barcode.Replace(Gs1BarcodeParser.GroupSeparator, '|') + ":");
            foreach (var field in Gs1BarcodeParser.Parse(barcode))
            {
                Console.WriteLine($"  {field.Key} = {field.Value}");
            }
        }
    }
}
