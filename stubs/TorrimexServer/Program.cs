// Stand-in for the Torrimex server (not here): a small in-memory REST server on 127.0.0.1 that
// answers the routes the Torrimex client calls, shaped as the client reads them.
//
// Start:  dotnet run --project stubs/TorrimexServer -- 5080 [--password <pw>] [--agent-key <key>]
//         (or --urls http://127.0.0.1:5080; port 0 picks a free port; the chosen address is
//         printed as "Listening on http://127.0.0.1:<port>"). Seeded user: admin / --password
//         (default "Torrimex1!"); seeded agent hardware key: --agent-key (default "AGENT-0001").
//
// Authentication (the client's IAuthenticationRepo must match these):
//   POST Api/Authentication/Login       {Username, Password}  -> AuthenticationResponseDto
//   POST Api/Authentication/AgentLogin  {HardwareKey}         -> AuthenticationResponseDto
//   POST Api/Authentication/Refresh     {RefreshToken}        -> AuthenticationResponseDto (user or agent)
//   POST Api/Authentication/Logout                            -> true
//   AuthenticationResponseDto = {Success, TokenGroup{Token, Refresh}, Messages, Permissions{module: bitmask},
//   OrganisationId}; a failed login answers 401 with Success false and the reason in Messages.
//   Every other route needs the header "Authorization: Bearer <Token>" and answers 401 without it.
//   GET Api/Users/GetLoggedInUser, GET Api/Agents/GetLoggedInAgent, POST Api/Agents/SendHeartBeat (stamps
//   the token's agent, if any, with LastHeartBeatDateTime).
//   GET Api/Status and GET / (no token) answer {Online: true} for connectivity checks.
//
// Entity route families: URL = {server}/{ServiceName}/{route}, service and route matched
// case-insensitively. For each (ServiceName, Singular, Plural) below:
//   GET    GetFiltered{Plural}?$filter&$orderby&$top&$skip&$count -> {Items, Count, NextPageLink}
//          (&lastSyncDate=<Unix ms or ticks> keeps the entities changed after it, for offline sync)
//   GET    Get{Singular}/{id}            POST Create{Singular}      POST Update{Singular} (body Id)
//   DELETE Delete{Singular}/{id} -> true   POST Add{Singular}EventRecord -> true (kept as an EventRecord)
//   POST   Update{Anything} merges the body into the entity whose Id (or {Singular}Id) it names
//   GET    GetDeleted{Plural}/{ticks|null} -> [Guid] (.NET ticks or Unix ms)
//   POST   GetDetailed{Plural} {any Guid list} -> [entity]   POST BulkUpsert [BulkUpsertDimItemDto]
//   GET    Get{Plural}WithProperty?propertyName=&propertyValue=[&comparison=ComparisonType] -> [entity]
//   Api/Skus (Sku, Skus), Api/Items (Item, Items), Api/Orders (Order, Orders), Api/Places (Place, Places),
//   Api/Persons (Person, Persons), Api/Collections (Collection, Collections; created Active), Api/Templates (Template, Templates), Api/Reasons (Reason, Reasons),
//   Api/ExtendedProperties (ExtendedProperty, ExtendedProperties), Api/Errors (ErrorLog, ErrorLogs; POST
//   LogError creates), api/rfidlabelprinting (LabelTemplate, LabelTemplates), Api/PrintTemplates,
//   Api/FileImportTemplates, Api/Brands, Api/Categories (Category, Categories), Api/Colours, Api/Seasons,
//   Api/Sizes, Api/Styles, Api/Suppliers, Api/MerchandiseDepartments, Api/Customers, Api/Departments,
//   Api/EntityEventRecords (EventType, EventTypes and EventRecord, EventRecords), Api/BackgroundTasks
//   (BackgroundTask, BackgroundTasks), Api/Portals (PortalStatus, PortalStatuses), Api/Inventories
//   (Inventory, Inventories).
// Other routes:
//   GET  Api/Skus/GetSkuWithBarcode/{barcode}, GET Api/Skus/GetSkuSummaryByGtin/{gtin} -> SKU or 404
//   GET  Api/Reasons/GetReasonsFor/{scope} -> [reason]
//   GET  Api/Orders/GetIntegrationOrder/{id} -> OrderIntegrationDto {Id, CustomerOrderNumber, Skus[{Sku,..}], UniqueItems[{Item,..}]}
//   POST Api/Orders/Allocate|Dispatch|Receive|Complete {OrderId} -> OrderOperationResultDto {BackgroundTaskId, OrderDto}
//        (the work is done at once: the background task it names is already Complete)
//   POST Api/Orders/AddSnapshotToOrder[/true] AddOrderSnapshotDto -> OrderOperationResultDto (plain: the
//        tagged items join the order; /true: they are allocated, or received while the order is receiving)
//   POST Api/Portals/UpdatePortalStatus PortalStatusDto -> true (each one kept as a PortalStatus)
//   POST Api/Portals/ProcessCluster ClusterDto -> ClusterResponseDto {IsSuccess, ItemTagCount, MovedItemsCount}
//        (the tagged items move to PlaceInId when it is set)
//   GET  Api/TagReservations/ReserveBySku/{skuId}/{quantity} -> {TagNumbers} (SGTIN-96 hex when the SKU has
//        CompanyPrefix and ItemReference)
//   GET  api/rfidlabelprinting/getlabeltemplatecatalogue?hash= -> {CatalogueHash, LabelTemplates[{.., LabelTemplateUrl}]}
//   POST api/rfidlabelprinting/uploadlabeltemplate (multipart: a file, optional OwnerId) -> true
//   GET  api/rfidlabelprinting/getlabeltemplate/{id or url}?... and GET files/labeltemplates/{id}/{name} -> file
//   POST Api/AdvancedSearch/{Items|Skus|Places|Persons|Orders|Collections|Tasks|...} AdvancedSearchDto -> PageResult
//   POST Api/FileImport/ImportItems FileUploadDto -> FileUploadResultDto
// Errors: non-2xx with a JSON array of {ErrorCode, Message, Field}; ErrorCode is the
// CustomResponseCodes name (NotAuthorized, ResourceNotFound, MissingRequiredField, DuplicateResource,
// InvalidReference, InvalidValue, InvalidOperation). Enums in stored data are names, so $filter
// literals for enums are quoted names ('Open').
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TorrimexServer
{
    /// <summary>
    /// Entry point and builder of the stand-in server.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var app = Build(args);
            await app.StartAsync();
            Console.WriteLine("Listening on " + Address(app));
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// Builds the server from command line arguments: a port (or --port), --urls, --password,
        /// --agent-key and --token-minutes.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            string Option(string name) =>
                args.SkipWhile(a => !string.Equals(a, name, StringComparison.OrdinalIgnoreCase)).Skip(1).FirstOrDefault();

            var port = args.Where((a, i) => int.TryParse(a, out _) && (i == 0 || !args[i - 1].StartsWith("--"))).FirstOrDefault() ?? Option("--port") ?? "5080";
            var urls = Option("--urls") ?? $"http://127.0.0.1:{port}";
            var minutes = double.TryParse(Option("--token-minutes"), out var m) ? m : 60;

            var builder = WebApplication.CreateBuilder(Array.Empty<string>());
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(urls);
            var app = builder.Build();
            var api = new ServerApi(new TokenService(TimeSpan.FromMinutes(minutes)),
                Option("--password") ?? "Torrimex1!", Option("--agent-key") ?? "AGENT-0001");
            app.Map("/{**path}", (HttpContext context) => api.HandleAsync(context));
            return app;
        }

        /// <summary>
        /// The first address the started server listens on.
        /// </summary>
        public static string Address(WebApplication app) =>
            app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
    }
}
