// Stand-in for the Torrimex server (not here): request dispatch, token checks, errors and the
// generic entity route family (see Program.cs for the routes).
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace TorrimexServer
{
    /// <summary>
    /// An error answered as a JSON array of one CustomResponseMessage.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(int status, string code, string message, string field = null) : base(message)
        {
            Status = status;
            Code = code;
            Field = field;
        }

        public int Status { get; }

        public string Code { get; }

        public string Field { get; }
    }

    /// <summary>
    /// A reply: JSON, or a file when File is set.
    /// </summary>
    public class Reply
    {
        public Reply(JsonNode json, int status = 200)
        {
            Json = json;
            Status = status;
        }

        public int Status { get; }

        public JsonNode Json { get; }

        public byte[] File { get; set; }
    }

    /// <summary>
    /// One request as the handlers see it.
    /// </summary>
    public class Call
    {
        public HttpContext Http { get; set; }

        public string Service { get; set; }

        public string Action { get; set; }

        public string[] Args { get; set; }

        public JsonNode Body { get; set; }

        public Dictionary<string, string> Claims { get; set; }

        public Guid? UserId => Claims != null && Claims.TryGetValue(TokenService.UserClaim, out var id) && Guid.TryParse(id, out var g) ? g : (Guid?)null;

        public string Query(string name) => Http.Request.Query.TryGetValue(name, out var value) ? value.ToString() : null;

        public JsonObject BodyObject => Body as JsonObject ?? throw new ApiException(400, "InvalidValue", "A JSON object body is needed");
    }

    /// <summary>
    /// One entity route family: ServiceName, the singular and plural route words, the set they
    /// use, an extra create route and the fields a create must carry.
    /// </summary>
    public class Family
    {
        public string Service { get; set; }

        public string Singular { get; set; }

        public string Plural { get; set; }

        public string CreateAlias { get; set; }

        public string[] Required { get; set; } = new string[0];
    }

    /// <summary>
    /// Routes every request: open routes, then the token check, then named routes, then the
    /// entity families.
    /// </summary>
    public partial class ServerApi
    {
        private static readonly JsonSerializerOptions _writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly JsonNodeOptions _nodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
        private readonly EntityStore _store = new EntityStore();
        private readonly TokenService _tokens;
        private readonly List<Family> _families = new List<Family>();
        private readonly Dictionary<string, Func<Call, Task<Reply>>> _routes = new Dictionary<string, Func<Call, Task<Reply>>>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _openServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Api/Authentication", "Api/Status", "files/labeltemplates" };

        public ServerApi(TokenService tokens, string adminPassword, string agentKey)
        {
            _tokens = tokens;
            AddFamily("Api/Skus", "Sku", "Skus", required: new[] { "Name" });
            AddFamily("Api/Items", "Item", "Items", required: new[] { "SkuId" });
            AddFamily("Api/Orders", "Order", "Orders", required: new[] { "CustomerOrderNumber" });
            AddFamily("Api/Places", "Place", "Places", required: new[] { "Name" });
            AddFamily("Api/Persons", "Person", "Persons", required: new[] { "GivenName" });
            AddFamily("Api/Collections", "Collection", "Collections", required: new[] { "Name" });
            AddFamily("Api/Templates", "Template", "Templates", required: new[] { "Name" });
            AddFamily("Api/Reasons", "Reason", "Reasons", required: new[] { "ReasonCode" });
            AddFamily("Api/ExtendedProperties", "ExtendedProperty", "ExtendedProperties", required: new[] { "Name" });
            AddFamily("Api/Errors", "ErrorLog", "ErrorLogs", "LogError");
            AddFamily("Api/BackgroundTasks", "BackgroundTask", "BackgroundTasks");
            AddFamily("Api/Portals", "PortalStatus", "PortalStatuses");
            AddFamily("Api/Inventories", "Inventory", "Inventories");
            AddFamily("api/rfidlabelprinting", "LabelTemplate", "LabelTemplates", required: new[] { "Name" });
            AddFamily("Api/PrintTemplates", "PrintTemplate", "PrintTemplates");
            AddFamily("Api/FileImportTemplates", "FileImportTemplate", "FileImportTemplates");
            AddFamily("Api/Categories", "Category", "Categories");
            AddFamily("Api/EntityEventRecords", "EventType", "EventTypes");
            AddFamily("Api/EntityEventRecords", "EventRecord", "EventRecords");
            foreach (var name in new[] { "Brand", "Colour", "Season", "Size", "Style", "Supplier", "MerchandiseDepartment", "Customer", "Department" })
            {
                AddFamily("Api/" + name + "s", name, name + "s");
            }

            MapRoutes();
            Seed(adminPassword, agentKey);
        }

        /// <summary>
        /// Answers one request.
        /// </summary>
        public async Task HandleAsync(HttpContext http)
        {
            Reply reply;
            try
            {
                reply = await RouteAsync(http);
            }
            catch (ApiException e)
            {
                reply = Error(e.Status, e.Code, e.Message, e.Field);
            }
            catch (Exception e) when (e is FormatException || e is JsonException || e is InvalidOperationException || e is ArgumentException)
            {
                reply = Error(400, "InvalidValue", e.Message, null);
            }

            http.Response.StatusCode = reply.Status;
            if (reply.File != null)
            {
                http.Response.ContentType = "application/octet-stream";
                await http.Response.Body.WriteAsync(reply.File);
                return;
            }

            http.Response.ContentType = "application/json; charset=utf-8";
            await http.Response.WriteAsync(reply.Json?.ToJsonString(_writeOptions) ?? "null");
        }

        private async Task<Reply> RouteAsync(HttpContext http)
        {
            var segments = (http.Request.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                return new Reply(new JsonObject { ["Online"] = true });
            }

            var service = Enumerable.Range(1, Math.Min(3, segments.Length)).Reverse()
                .Select(n => string.Join("/", segments.Take(n)))
                .FirstOrDefault(s => _openServices.Contains(s) || _families.Any(f => f.Service.Equals(s, StringComparison.OrdinalIgnoreCase))
                                     || _routes.Keys.Any(k => k.Split(' ', '|')[1].Equals(s, StringComparison.OrdinalIgnoreCase)));
            if (service == null)
            {
                throw new ApiException(404, "ResourceNotFound", $"No service at '{http.Request.Path}'");
            }

            var rest = segments.Skip(service.Count(ch => ch == '/') + 1).ToArray();
            var call = new Call
            {
                Http = http,
                Service = service,
                Action = rest.FirstOrDefault() ?? "",
                Args = rest.Skip(1).ToArray(),
            };
            if (http.Request.HasJsonContentType())
            {
                var text = await new StreamReader(http.Request.Body).ReadToEndAsync();
                call.Body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, _nodeOptions);
            }

            if (!_openServices.Contains(service))
            {
                var header = http.Request.Headers.Authorization.ToString();
                call.Claims = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? _tokens.Validate(header.Substring(7).Trim(), "access") : null;
                if (call.Claims == null)
                {
                    throw new ApiException(401, "NotAuthorized", "A valid bearer token is needed");
                }
            }

            if (_routes.TryGetValue($"{http.Request.Method} {service}|{call.Action}", out var route)
                || _routes.TryGetValue($"{http.Request.Method} {service}|*", out route))
            {
                return await route(call);
            }

            foreach (var family in _families.Where(f => f.Service.Equals(service, StringComparison.OrdinalIgnoreCase)))
            {
                var reply = Generic(family, call);
                if (reply != null)
                {
                    return reply;
                }
            }

            throw new ApiException(404, "ResourceNotFound", $"No route {http.Request.Method} '{http.Request.Path}'");
        }

        private void AddFamily(string service, string singular, string plural, string createAlias = null, string[] required = null)
        {
            _families.Add(new Family { Service = service, Singular = singular, Plural = plural, CreateAlias = createAlias, Required = required ?? new string[0] });
        }

        private void Map(string method, string service, string action, Func<Call, Reply> handler) =>
            _routes[$"{method} {service}|{action}"] = call => Task.FromResult(handler(call));

        private void MapAsync(string method, string service, string action, Func<Call, Task<Reply>> handler) =>
            _routes[$"{method} {service}|{action}"] = handler;

        /// <summary>
        /// The generic family routes; null when the action is none of them.
        /// </summary>
        private Reply Generic(Family family, Call call)
        {
            var action = call.Action.ToLowerInvariant();
            var singular = family.Singular.ToLowerInvariant();
            var plural = family.Plural.ToLowerInvariant();
            var set = _store[family.Plural];
            switch (call.Http.Request.Method)
            {
                case "GET" when action == "getfiltered" + plural || action == "getfiltered" + plural + "details":
                    // lastSyncDate (offline sync) keeps the entities changed after it.
                    var changedSince = Since(call.Query("lastSyncDate"));
                    return Page(call, set.All().Where(e => changedSince == null
                        || (DateTimeOffset.TryParse(Text(e, "DateLastModified"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var modified) && modified > changedSince)));
                case "GET" when action == "get" + singular && call.Args.Length == 1:
                    return new Reply(Require(family.Plural, ParseId(call.Args[0])));
                case "GET" when action == "getdeleted" + plural:
                    return new Reply(new JsonArray(set.DeletedSince(Since(call.Args.FirstOrDefault())).Select(id => (JsonNode)id).ToArray()));
                case "GET" when action == "get" + plural + "withproperty":
                    var comparison = call.Query("comparison") ?? "Equal";
                    return new Reply(Array(set.All().Where(e => Matches(e, call.Query("propertyName"), comparison, call.Query("propertyValue")))));
                case "POST" when action == "getdetailed" + plural:
                    var ids = GuidsIn(call.Body).ToHashSet();
                    return new Reply(Array(set.All().Where(e => ids.Count == 0 || ids.Contains(EntitySet.IdOf(e)))));
                case "POST" when action == "create" + singular || action == family.CreateAlias?.ToLowerInvariant():
                    return new Reply(Create(family, call.BodyObject, call.UserId));
                case "POST" when action.StartsWith("update") && (action.StartsWith("update" + singular) || _families.Count(f => f.Service == family.Service) == 1):
                    return new Reply(Update(family, call.BodyObject, call.UserId));
                case "POST" when action == "add" + singular + "eventrecord":
                    _store["EventRecords"].Add(call.BodyObject, call.UserId);
                    return new Reply(JsonValue.Create(true));
                case "POST" when action == "bulkupsert":
                    return new Reply(BulkUpsert(family, call.Body as JsonArray ?? new JsonArray(), call.UserId));
                case "DELETE" when action == "delete" + singular && call.Args.Length >= 1:
                    if (!set.Remove(ParseId(call.Args[0])))
                    {
                        throw new ApiException(404, "ResourceNotFound", $"No {family.Singular} {call.Args[0]}", "Id");
                    }

                    return new Reply(JsonValue.Create(true));
                default:
                    return null;
            }
        }

        private JsonObject Create(Family family, JsonObject body, Guid? userId)
        {
            foreach (var field in family.Required)
            {
                if (string.IsNullOrWhiteSpace(ODataQuery.GetProperty(body, field)?.ToString()) || ODataQuery.GetProperty(body, field)?.ToString() == Guid.Empty.ToString())
                {
                    throw new ApiException(400, "MissingRequiredField", $"{field} is required", field);
                }
            }

            var entity = (JsonObject)body.DeepClone();
            if (EntitySet.IdOf(entity) != Guid.Empty && _store[family.Plural].Get(EntitySet.IdOf(entity)) != null)
            {
                throw new ApiException(409, "DuplicateResource", $"{family.Singular} {EntitySet.IdOf(entity)} exists", "Id");
            }

            Prepare(family.Plural, entity);
            return _store[family.Plural].Add(entity, userId);
        }

        private JsonObject Update(Family family, JsonObject body, Guid? userId)
        {
            var idKey = EntitySet.IdOf(body) != Guid.Empty ? "Id" : family.Singular + "Id";
            var id = Guid.TryParse(Text(body, idKey), out var g) ? g : Guid.Empty;
            var entity = Require(family.Plural, id);
            foreach (var change in body.Where(p => !p.Key.Equals(idKey, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                var key = entity.Select(p => p.Key).FirstOrDefault(k => k.Equals(change.Key, StringComparison.OrdinalIgnoreCase)) ?? change.Key;
                entity[key] = change.Value?.DeepClone();
            }

            Prepare(family.Plural, entity);
            return _store[family.Plural].Update(id, entity, userId);
        }

        /// <summary>
        /// Creates or updates reference rows by ExternalRef (then Name); one result per row.
        /// </summary>
        private JsonArray BulkUpsert(Family family, JsonArray rows, Guid? userId)
        {
            var results = new JsonArray();
            foreach (var row in rows.OfType<JsonObject>())
            {
                var externalRef = Text(row, "ExternalRef");
                var existing = _store[family.Plural].All().FirstOrDefault(e =>
                    (!string.IsNullOrEmpty(externalRef) && Text(e, "ExternalRef") == externalRef) || (string.IsNullOrEmpty(externalRef) && Text(e, "Name") == Text(row, "Name")));
                var result = new JsonObject { ["ExternalRef"] = externalRef };
                if (string.IsNullOrWhiteSpace(Text(row, "Name")))
                {
                    result["Status"] = "Failed";
                    result["ErrorMessage"] = "Name is required";
                }
                else
                {
                    var changes = (JsonObject)row.DeepClone();
                    changes["Id"] = existing == null ? Guid.Empty : EntitySet.IdOf(existing);
                    var saved = existing == null ? _store[family.Plural].Add(changes, userId) : Update(family, changes, userId);
                    result["Id"] = EntitySet.IdOf(saved);
                    result["Status"] = existing == null ? "Created" : "Updated";
                }

                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Applies the OData options of the request and answers {Items, Count, NextPageLink}.
        /// </summary>
        private static Reply Page(Call call, IEnumerable<JsonObject> source)
        {
            var (page, count, nextSkip) = ODataQuery.Apply(source, call.Query);
            string next = null;
            if (nextSkip.HasValue)
            {
                var request = call.Http.Request;
                var query = request.Query.Where(q => q.Key != "$skip").Select(q => Uri.EscapeDataString(q.Key) + "=" + Uri.EscapeDataString(q.Value.ToString()));
                next = $"{request.Scheme}://{request.Host}{request.PathBase}{request.Path}?{string.Join("&", query.Append("$skip=" + nextSkip))}";
            }

            return new Reply(PageResult(page, count, next));
        }

        private static JsonObject PageResult(IEnumerable<JsonObject> items, long count, string next) =>
            new JsonObject { ["Items"] = Array(items), ["Count"] = count, ["NextPageLink"] = next };

        private static JsonArray Array(IEnumerable<JsonNode> items) => new JsonArray(items.Select(i => i?.DeepClone()).ToArray());

        private JsonObject Require(string set, Guid id) =>
            _store[set].Get(id) ?? throw new ApiException(404, "ResourceNotFound", $"No {set.TrimEnd('s')} {id}", "Id");

        private static Guid ParseId(string text) =>
            Guid.TryParse(text, out var id) ? id : throw new ApiException(400, "InvalidValue", $"'{text}' is not an id", "Id");

        /// <summary>
        /// A GetDeleted argument: "null" for all, else .NET ticks (large) or Unix milliseconds.
        /// </summary>
        private static DateTimeOffset? Since(string text)
        {
            if (!long.TryParse(text, out var value))
            {
                return null;
            }

            return value > 100_000_000_000_000L ? new DateTimeOffset(value, TimeSpan.Zero) : DateTimeOffset.FromUnixTimeMilliseconds(value);
        }

        private static IEnumerable<Guid> GuidsIn(JsonNode node)
        {
            var arrays = node is JsonArray a ? new[] { a } : (node as JsonObject)?.Select(p => p.Value).OfType<JsonArray>() ?? Enumerable.Empty<JsonArray>();
            foreach (var array in arrays)
            {
                foreach (var value in array)
                {
                    if (Guid.TryParse(value?.ToJsonString().Trim('"'), out var id))
                    {
                        yield return id;
                    }
                }
            }
        }

        /// <summary>
        /// A property as text: top level, a path (a/b or a.b), or an extended property value by name.
        /// </summary>
        private static string Text(JsonObject entity, string name)
        {
            var value = Resolve(entity, name);
            return value is JsonValue v && v.TryGetValue(out string s) ? s : value?.ToJsonString().Trim('"');
        }

        private static JsonNode Resolve(JsonObject entity, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            JsonNode node = entity;
            foreach (var segment in name.Split('/', '.'))
            {
                node = ODataQuery.GetProperty(node as JsonObject, segment);
            }

            if (node != null)
            {
                return node;
            }

            var extended = entity.Where(p => p.Key.EndsWith("ExtendedPropertyList", StringComparison.OrdinalIgnoreCase) || p.Key.Equals("ExtendedProperties", StringComparison.OrdinalIgnoreCase))
                .SelectMany(p => p.Value as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .FirstOrDefault(e => string.Equals(ODataQuery.GetProperty(e, "Name")?.ToString() ?? ODataQuery.GetProperty(e, "ExtendedPropertyName")?.ToString(), name, StringComparison.OrdinalIgnoreCase));
            return extended == null ? null : ODataQuery.GetProperty(extended, "Value");
        }

        /// <summary>
        /// Tests one property against a value with a ComparisonType (name or number): Equal,
        /// NotEqual, Contains, NotContains, In, NotIn (comma separated), LessThan, LessThanOrEqual,
        /// GreaterThan, GreaterThanOrEqual, IsNull.
        /// </summary>
        private static bool Matches(JsonObject entity, string property, string comparison, string value)
        {
            var names = new[] { "Equal", "NotEqual", "Contains", "NotContains", "In", "NotIn", "LessThan", "LessThanOrEqual", "GreaterThan", "GreaterThanOrEqual", "IsNull" };
            var op = int.TryParse(comparison, out var n) && n >= 0 && n < names.Length ? names[n] : comparison;
            var actual = ODataQuery.ToValue(Resolve(entity, property));
            var text = actual == null ? null : Convert.ToString(actual, System.Globalization.CultureInfo.InvariantCulture);
            var options = (value ?? "").Split(',').Select(v => v.Trim());
            switch (op?.ToLowerInvariant())
            {
                case "equal": return ODataQuery.Compare(actual, value) == 0 || string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
                case "notequal": return !Matches(entity, property, "Equal", value);
                case "contains": return text != null && text.Contains(value ?? "", StringComparison.OrdinalIgnoreCase);
                case "notcontains": return !Matches(entity, property, "Contains", value);
                case "in": return options.Any(o => Matches(entity, property, "Equal", o));
                case "notin": return !Matches(entity, property, "In", value);
                case "lessthan": return ODataQuery.Compare(actual, value) < 0;
                case "lessthanorequal": return ODataQuery.Compare(actual, value) <= 0;
                case "greaterthan": return ODataQuery.Compare(actual, value) > 0;
                case "greaterthanorequal": return ODataQuery.Compare(actual, value) >= 0;
                case "isnull": return actual == null;
                default: throw new ApiException(400, "InvalidValue", $"Unknown comparison '{comparison}'", "Comparator");
            }
        }

        private static Reply Error(int status, string code, string message, string field) =>
            new Reply(new JsonArray(new JsonObject { ["ErrorCode"] = code, ["Message"] = message, ["Field"] = field }), status);
    }
}
