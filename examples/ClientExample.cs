/*
 * Builds an Autofac container with logging and the Torrimex repositories, points it at the server
 * address given as the first argument, and logs in. Only if login succeeds does it create two
 * SKUs, query them back by number, reserve tags for the first one and log out. The local
 * ServerLocationService is the one place the address is held.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Gs1EpcEncoder.RFID.Sgtin;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Glue;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;

namespace Examples
{
    /// <summary>
    /// Torrimex.Client: logs in to the Torrimex server at the address given on the command line
    /// (the stand-in: dotnet run --project stubs/TorrimexServer -- 5080), creates two SKUs, queries
    /// them back and reserves RFID tag numbers for one.
    /// </summary>
    public static class ClientExample
    {
        /// <summary>
        /// Where the server is: the address given on the command line.
        /// </summary>
        public class ServerLocationService : IServerLocationService
        {
            /// <summary>
            /// Held in memory only; the sync and async accessors read and write this same field.
            /// </summary>
            private string _location;

            public Task<string> GetServerLocationAsync() => Task.FromResult(_location);

            public Task SetServerLocationAsync(string uri)
            {
                _location = uri;
                return Task.CompletedTask;
            }

            public string GetServerLocation() => _location;

            public void SetServerLocation(string uri) => _location = uri;
        }

        public static async Task RunAsync(string[] args)
        {
            // Without an address there is nothing to connect to, so the usage text is printed and
            // no container is built.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: dotnet run --project examples -- client <server address, e.g. http://127.0.0.1:5080/> [password]");
                return;
            }

            var builder = new ContainerBuilder();
            builder.RegisterLog4NetOutputter();
            builder.RegisterTorrimexLogService(logErrorsToApi: false);
            builder.RegisterTorrimexRepos(typeof(ServerLocationService));
            using (var container = builder.Build())
            {
                // Set before the login, which is the first call that needs the server.
                container.Resolve<IServerLocationService>().SetServerLocation(args[0]);
                var auth = container.Resolve<IAuthorizationService>();
                // The second argument, when present, is the password; otherwise a built-in default
                // is sent.
                var login = await auth.UserLogin("admin", args.Length > 1 ? args[1] : "Torrimex1!");
                Console.WriteLine($"Login as admin at {args[0]}: {(login.Success ? "ok" : string.Join(", ", login.Messages))}");
                if (!login.Success)
                {
                    return;
                }

                var skus = container.Resolve<ISkuRepo>();
                // A Guid in N form is 32 hex digits with no hyphens, and taking four of them gives
                // a prefix such as EX-3FA2-. Each run therefore creates new SKU numbers, and the
                // StartsWith query below matches only this run's two.
                var prefix = "EX-" + Guid.NewGuid().ToString("N").Substring(0, 4).ToUpperInvariant() + "-";
                var shirt = await skus.CreateSku(new AddSkuDto { SkuNumber = prefix + "1", Name = "Example shirt", CompanyPrefix = "0614141", ItemReference = "812345" });
                await skus.CreateSku(new AddSkuDto { SkuNumber = prefix + "2", Name = "Example cap", CompanyPrefix = "0614141", ItemReference = "812346" });
                Console.WriteLine($"Created {prefix}1 ({shirt.Id}) and {prefix}2");

                var query = QueryBuilder<SkuSummaryDto>.NewQuery(s => s.SkuNumber, prefix, ComparisonOperator.StartsWith).OrderBy(s => s.SkuNumber).Build();
                var page = await skus.QuerySkus(query);
                Console.WriteLine($"SKUs whose number starts with {prefix}: {page.Count}");
                foreach (var sku in page)
                {
                    Console.WriteLine($"  {sku.SkuNumber} {sku.Name}");
                }

                // Reserves three tag numbers for the shirt. Each comes back as hex, which
                // Sgtin96Tag parses so its URI form can be printed.
                var reserved = await container.Resolve<ITagReservationRepo>().ReserveTagsForSku(shirt.Id, 3);
                Console.WriteLine($"Reserved {reserved.TagNumbers.Count} tags for {prefix}1:");
                foreach (var tag in reserved.TagNumbers)
                {
                    Console.WriteLine($"  {tag} = {Sgtin96Tag.FromHex(tag).ToUri()}");
                }

                await auth.UserLogout();
                // Negated, so a completed logout prints True.
                Console.WriteLine($"Logged out: {!auth.IsUserLoggedIn}");
            }
        }
    }
}
