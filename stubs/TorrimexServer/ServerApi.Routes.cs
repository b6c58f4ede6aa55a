// Stand-in for the Torrimex server (not here): the named routes (login, SKU lookups, order
// processing, tag reservation, label templates, advanced search, file import) and the rules that
// fill in and check entities before they are stored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace TorrimexServer
{
    public partial class ServerApi
    {
        private readonly Dictionary<Guid, long> _tagSerials = new Dictionary<Guid, long>();
        private readonly Dictionary<Guid, (byte[] Data, string Name)> _files = new Dictionary<Guid, (byte[], string)>();

        private void MapRoutes()
        {
            Map("POST", "Api/Authentication", "Login", c => Login(c.BodyObject));
            Map("POST", "Api/Authentication", "AgentLogin", c => AgentLogin(c.BodyObject));
            Map("POST", "Api/Authentication", "Refresh", c => Refresh(c.BodyObject));
            Map("POST", "Api/Authentication", "Logout", c => new Reply(JsonValue.Create(true)));
            Map("GET", "Api/Status", "", c => new Reply(new JsonObject { ["Online"] = true }));
            Map("GET", "Api/Users", "GetLoggedInUser", c => new Reply(Require("Persons", ClaimId(c, TokenService.PersonClaim))));
            Map("GET", "Api/Agents", "GetLoggedInAgent", c => new Reply(Require("Agents", ClaimId(c, TokenService.AgentClaim))));
            Map("POST", "Api/Agents", "SendHeartBeat", HeartBeat);
            Map("POST", "Api/Portals", "UpdatePortalStatus", c => new Reply(JsonValue.Create(_store["PortalStatuses"].Add(c.BodyObject, c.UserId) != null)));
            Map("POST", "Api/Portals", "ProcessCluster", c => new Reply(ProcessCluster(c.BodyObject, c.UserId)));

            Map("GET", "Api/Skus", "GetSkuWithBarcode", c => new Reply(FindSku(c.Args.FirstOrDefault(), false)));
            Map("GET", "Api/Skus", "GetSkuSummaryByGtin", c => new Reply(FindSku(c.Args.FirstOrDefault(), true)));
            Map("GET", "Api/Reasons", "GetReasonsFor", c => new Reply(Array(_store["Reasons"].All().Where(r => string.Equals(Text(r, "Scope"), c.Args.FirstOrDefault(), StringComparison.OrdinalIgnoreCase)))));

            Map("GET", "Api/Orders", "GetIntegrationOrder", c => new Reply(IntegrationOrder(Require("Orders", ParseId(c.Args.FirstOrDefault())))));
            Map("POST", "Api/Orders", "Allocate", c => OrderStep(c, "Allocated", "InvalidOperation", "Open", "Allocating"));
            Map("POST", "Api/Orders", "Dispatch", c => OrderStep(c, "Dispatched", "CannotDispatchOrder", "Allocating", "Allocated"));
            Map("POST", "Api/Orders", "Receive", c => OrderStep(c, "Received", "CannotReceiveOrder", "Dispatched", "Receiving"));
            Map("POST", "Api/Orders", "Complete", c => OrderStep(c, "Completed", "CannotCompleteOrder", "Open", "Allocating", "Allocated", "Dispatched", "Receiving", "Received"));
            Map("POST", "Api/Orders", "AddSnapshotToOrder", AddSnapshotToOrder);

            Map("GET", "Api/TagReservations", "ReserveBySku", ReserveTags);
            Map("GET", "api/rfidlabelprinting", "getlabeltemplatecatalogue", c => new Reply(Catalogue()));
            Map("GET", "api/rfidlabelprinting", "getlabeltemplate", LabelTemplateFile);
            Map("GET", "files/labeltemplates", "*", LabelTemplateFile);
            MapAsync("POST", "api/rfidlabelprinting", "uploadlabeltemplate", UploadLabelTemplateAsync);
            Map("POST", "Api/AdvancedSearch", "*", AdvancedSearch);
            Map("POST", "Api/FileImport", "ImportItems", c => new Reply(ImportItems(c.BodyObject, c.UserId)));
        }

        /// <summary>
        /// Fills in names from referenced entities and enforces the stored rules before a create
        /// or an update is kept.
        /// </summary>
        private void Prepare(string set, JsonObject entity)
        {
            switch (set)
            {
                case "Items":
                    if (ODataQuery.GetProperty(entity, "ItemTagList") is JsonArray tags && tags.FirstOrDefault() is JsonObject tag)
                    {
                        entity["TagNumber"] = Text(tag, "TagNumber");
                        entity["TagType"] = ODataQuery.GetProperty(tag, "TagType")?.DeepClone();
                    }

                    var tagNumber = Text(entity, "TagNumber");
                    if (!string.IsNullOrEmpty(tagNumber) && _store["Items"].All().Any(i => Text(i, "TagNumber") == tagNumber && EntitySet.IdOf(i) != EntitySet.IdOf(entity)))
                    {
                        throw new ApiException(409, "TagNotAvailable", $"Tag {tagNumber} is on another item", "TagNumber");
                    }

                    var sku = Reference(entity, "SkuId", "Skus", "SkuName");
                    if (sku != null)
                    {
                        entity["SkuNumber"] = Text(sku, "SkuNumber");
                        entity["SkuBarcodeNumber"] = Text(sku, "BarcodeNumber");
                        entity["Name"] ??= Text(sku, "Name");
                    }

                    entity["Quantity"] ??= 1;
                    Reference(entity, "PlaceId", "Places", "PlaceName");
                    Reference(entity, "AssignedPlaceId", "Places", "AssignedPlaceName");
                    Reference(entity, "PersonId", "Persons", "PersonName");
                    break;
                case "Collections":
                    entity["Active"] ??= true;
                    entity["StartDate"] ??= DateTimeOffset.UtcNow;
                    break;
                case "Skus":
                    var number = Text(entity, "SkuNumber");
                    if (!string.IsNullOrEmpty(number) && _store["Skus"].All().Any(s => Text(s, "SkuNumber") == number && EntitySet.IdOf(s) != EntitySet.IdOf(entity)))
                    {
                        throw new ApiException(409, "DuplicateResource", $"SKU number {number} is taken", "SkuNumber");
                    }

                    if (ODataQuery.GetProperty(entity, "TemplateId") == null && ODataQuery.GetProperty(entity, "ItemTemplateId") != null)
                    {
                        entity["TemplateId"] = ODataQuery.GetProperty(entity, "ItemTemplateId").DeepClone();
                    }

                    Reference(entity, "TemplateId", "Templates", "TemplateName");
                    Reference(entity, "DefaultLabelTemplateId", "LabelTemplates", "DefaultLabelTemplateName");
                    break;
                case "Orders":
                    entity["OrderState"] ??= "Open";
                    Reference(entity, "FromPlaceId", "Places", "FromPlaceName");
                    Reference(entity, "ToPlaceId", "Places", "ToPlaceName");
                    var lines = new JsonArray();
                    foreach (var line in (ODataQuery.GetProperty(entity, "OrderSkuList") ?? ODataQuery.GetProperty(entity, "Skus") ?? ODataQuery.GetProperty(entity, "OrderSkus")) as JsonArray ?? new JsonArray())
                    {
                        var lineObject = (JsonObject)line.DeepClone();
                        var lineSku = Reference(lineObject, "SkuId", "Skus", "SkuName") ?? Require("Skus", EntitySet.IdOf(lineObject));
                        foreach (var property in lineSku.Where(p => ODataQuery.GetProperty(lineObject, p.Key) == null || p.Key == "Id"))
                        {
                            lineObject[property.Key] = property.Value?.DeepClone();
                        }

                        lineObject["OrderSkuId"] ??= Guid.NewGuid();
                        lineObject["RequiredCount"] ??= ODataQuery.GetProperty(lineObject, "Quantity")?.DeepClone() ?? 1;
                        lineObject["AllocatedItems"] ??= new JsonArray();
                        lineObject["ReceivedItems"] ??= new JsonArray();
                        lineObject["AllocatedCount"] = ((JsonArray)lineObject["AllocatedItems"]).Count;
                        lineObject["ReceivedCount"] = ((JsonArray)lineObject["ReceivedItems"]).Count;
                        lines.Add(lineObject);
                    }

                    var items = new JsonArray();
                    foreach (var line in (ODataQuery.GetProperty(entity, "OrderItemList") ?? ODataQuery.GetProperty(entity, "UniqueItems")) as JsonArray ?? new JsonArray())
                    {
                        var itemId = Guid.TryParse(Text((JsonObject)line, "ItemId"), out var id) ? id : EntitySet.IdOf((JsonObject)line);
                        var item = Require("Items", itemId);
                        item["IsAllocated"] = ODataQuery.GetProperty((JsonObject)line, "IsAllocated")?.DeepClone() ?? false;
                        item["IsReceived"] = ODataQuery.GetProperty((JsonObject)line, "IsReceived")?.DeepClone() ?? false;
                        items.Add(item);
                    }

                    entity.Remove("Skus");
                    entity.Remove("OrderSkus");
                    entity.Remove("UniqueItems");
                    entity["OrderSkuList"] = lines;
                    entity["OrderItemList"] = items;
                    entity["OrderErrors"] ??= new JsonArray();
                    break;
                case "Persons":
                    entity["Name"] = $"{Text(entity, "GivenName")} {Text(entity, "Surname")}".Trim();
                    Reference(entity, "PlaceId", "Places", "PlaceName");
                    break;
                case "Places":
                    Reference(entity, "ParentId", "Places", "ParentName");
                    break;
            }
        }

        /// <summary>
        /// Checks an id property against a set and copies the referenced Name; null when the
        /// property is absent or empty.
        /// </summary>
        private JsonObject Reference(JsonObject entity, string idProperty, string set, string nameProperty)
        {
            var text = Text(entity, idProperty);
            if (string.IsNullOrEmpty(text) || text == Guid.Empty.ToString())
            {
                return null;
            }

            var referenced = Guid.TryParse(text, out var id) ? _store[set].Get(id) : null;
            if (referenced == null)
            {
                throw new ApiException(400, "InvalidReference", $"{idProperty} {text} names no {set.TrimEnd('s')}", idProperty);
            }

            entity[nameProperty] = Text(referenced, "Name");
            return referenced;
        }

        private Reply Login(JsonObject body)
        {
            var name = Text(body, "Username") ?? "";
            if (!_credentials.TryGetValue(name, out var user) || !VerifyPassword(user.Hash, Text(body, "Password")))
            {
                return Failed("Invalid username or password");
            }

            return Tokens(new Dictionary<string, string>
            {
                [TokenService.UserClaim] = user.UserId.ToString(),
                [TokenService.PersonClaim] = user.PersonId.ToString(),
                [TokenService.OrganisationClaim] = OrganisationId.ToString(),
            });
        }

        private Reply AgentLogin(JsonObject body)
        {
            var agent = _store["Agents"].All().FirstOrDefault(a => !string.IsNullOrEmpty(Text(body, "HardwareKey")) && Text(a, "HardwareKey") == Text(body, "HardwareKey"));
            if (agent == null)
            {
                return Failed("Unknown hardware key");
            }

            return Tokens(new Dictionary<string, string>
            {
                [TokenService.AgentClaim] = EntitySet.IdOf(agent).ToString(),
                [TokenService.OrganisationClaim] = OrganisationId.ToString(),
            });
        }

        private Reply Refresh(JsonObject body)
        {
            var claims = _tokens.Validate(Text(body, "RefreshToken"), "refresh");
            if (claims == null)
            {
                return Failed("The refresh token is not valid");
            }

            return Tokens(claims.Where(c => c.Key.StartsWith("rampauth/")).ToDictionary(c => c.Key, c => c.Value));
        }

        private Reply Tokens(Dictionary<string, string> claims)
        {
            var permissions = new JsonObject();
            foreach (var module in new[] { "Administration", "Collection", "Item", "ItemCreate", "Person", "Place", "Reason", "Sku", "Template", "Order", "LabelTemplate" })
            {
                permissions[module] = 15;
            }

            return new Reply(new JsonObject
            {
                ["Success"] = true,
                ["TokenGroup"] = new JsonObject { ["Token"] = _tokens.Create(claims, "access"), ["Refresh"] = _tokens.Create(claims, "refresh") },
                ["Messages"] = new JsonArray(),
                ["Permissions"] = permissions,
                ["OrganisationId"] = claims[TokenService.OrganisationClaim],
            });
        }

        private static Reply Failed(string message) => new Reply(new JsonObject
        {
            ["Success"] = false,
            ["TokenGroup"] = new JsonObject { ["Token"] = null, ["Refresh"] = null },
            ["Messages"] = new JsonArray(message),
            ["Permissions"] = new JsonObject(),
            ["OrganisationId"] = null,
        }, 401);

        private static Guid ClaimId(Call call, string claim) =>
            call.Claims.TryGetValue(claim, out var text) && Guid.TryParse(text, out var id) ? id : throw new ApiException(404, "ResourceNotFound", $"The token has no {claim}", claim);

        /// <summary>
        /// Finds a SKU by barcode or SKU number, or (byGtin) by the GTIN its company prefix and
        /// item reference make; 404 when none.
        /// </summary>
        private JsonObject FindSku(string code, bool byGtin)
        {
            var digits = (code ?? "").TrimStart('0');
            var sku = _store["Skus"].All().FirstOrDefault(s => byGtin
                ? !string.IsNullOrEmpty(Text(s, "CompanyPrefix")) && Gtin(s)?.TrimStart('0') == digits
                : Text(s, "BarcodeNumber") == code || Text(s, "SkuNumber") == code
                  || (ODataQuery.GetProperty(s, "AdditionalBarcodes") as JsonArray ?? new JsonArray()).OfType<JsonObject>().Any(b => Text(b, "BarcodeNumber") == code || Text(b, "Barcode") == code));
            return sku ?? throw new ApiException(404, "ResourceNotFound", $"No SKU for '{code}'", byGtin ? "Gtin" : "Barcode");
        }

        /// <summary>
        /// GTIN-14 from CompanyPrefix and ItemReference (indicator digit first) with its check digit.
        /// </summary>
        private static string Gtin(JsonObject sku)
        {
            var reference = Text(sku, "ItemReference") ?? "";
            var body = reference.Substring(0, Math.Min(1, reference.Length)) + Text(sku, "CompanyPrefix") + reference.Substring(Math.Min(1, reference.Length));
            if (body.Length != 13 || !body.All(char.IsDigit))
            {
                return null;
            }

            var sum = body.Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).Sum();
            return body + (10 - sum % 10) % 10;
        }

        private Reply OrderStep(Call call, string state, string code, params string[] from)
        {
            var order = Require("Orders", Guid.TryParse(Text(call.BodyObject, "OrderId"), out var id) ? id : Guid.Empty);
            var current = Text(order, "OrderState");
            if (!from.Contains(current, StringComparer.OrdinalIgnoreCase))
            {
                throw new ApiException(400, code, $"Order {Text(order, "CustomerOrderNumber")} is {current}; it cannot become {state}", "OrderState");
            }

            order["OrderState"] = state;
            return OrderResult(_store["Orders"].Update(id, order, call.UserId), state switch { "Allocated" => "AllocateOrder", "Dispatched" => "DispatchOrder", "Received" => "ReceiveOrder", _ => "CompleteOrder" });
        }

        /// <summary>
        /// Plain: the tagged items join the order as unique items. With /true: each tagged item is
        /// allocated (or received, once dispatched) against its SKU line or unique item line.
        /// Unknown tags are listed in OrderErrors.
        /// </summary>
        private Reply AddSnapshotToOrder(Call call)
        {
            var body = call.BodyObject;
            var orderId = Guid.TryParse(Text(body, "OrderId"), out var id) ? id : Guid.Empty;
            var order = Require("Orders", orderId);
            var allocate = string.Equals(call.Args.FirstOrDefault(), "true", StringComparison.OrdinalIgnoreCase);
            var receiving = new[] { "Dispatched", "Receiving" }.Contains(Text(order, "OrderState"));
            var lines = order["OrderSkuList"] as JsonArray ?? new JsonArray();
            var uniques = order["OrderItemList"] as JsonArray ?? new JsonArray();
            var errors = order["OrderErrors"] as JsonArray ?? new JsonArray();
            var allItems = _store["Items"].All();
            foreach (var tag in (ODataQuery.GetProperty(body, "Tags") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var tagNumber = Text(tag, "TagNumber");
                var item = allItems.FirstOrDefault(i => Text(i, "TagNumber") == tagNumber);
                var unique = item == null ? null : uniques.OfType<JsonObject>().FirstOrDefault(u => EntitySet.IdOf(u) == EntitySet.IdOf(item));
                var line = item == null ? null : lines.OfType<JsonObject>().FirstOrDefault(l => Text(l, "OrderSkuId") == Text(tag, "OrderSkuId") || Text(l, "Id") == Text(item, "SkuId"));
                if (item == null || (allocate && unique == null && line == null))
                {
                    errors.Add(new JsonObject { ["TagNumber"] = tagNumber, ["Message"] = item == null ? "No item has this tag" : "The item is not on this order" });
                    continue;
                }

                if (!allocate)
                {
                    if (unique == null)
                    {
                        item["IsAllocated"] = false;
                        item["IsReceived"] = false;
                        uniques.Add(item);
                    }
                }
                else if (unique != null)
                {
                    unique[receiving ? "IsReceived" : "IsAllocated"] = true;
                }
                else
                {
                    var list = (JsonArray)(line[receiving ? "ReceivedItems" : "AllocatedItems"] ??= new JsonArray());
                    if (!list.OfType<JsonObject>().Any(i => Text(i, "ItemId") == EntitySet.IdOf(item).ToString()))
                    {
                        list.Add(new JsonObject
                        {
                            ["ItemId"] = EntitySet.IdOf(item), ["ItemName"] = Text(item, "Name"), ["TagNumber"] = tagNumber, ["SkuId"] = Text(item, "SkuId"),
                            ["PlaceId"] = Text(item, "PlaceId"), ["PlaceName"] = Text(item, "PlaceName"), ["ItemQuantity"] = ODataQuery.GetProperty(item, "Quantity")?.DeepClone(),
                        });
                    }

                    line[receiving ? "ReceivedCount" : "AllocatedCount"] = list.Count;
                }
            }

            if (allocate && Text(order, "OrderState") == "Open")
            {
                order["OrderState"] = "Allocating";
            }

            if (allocate && Text(order, "OrderState") == "Dispatched")
            {
                order["OrderState"] = "Receiving";
            }

            order["OrderSkuList"] = lines.DeepClone();
            order["OrderItemList"] = uniques.DeepClone();
            order["OrderErrors"] = errors.DeepClone();
            return OrderResult(_store["Orders"].Update(orderId, order, call.UserId), "AddOrderSnapshot");
        }

        /// <summary>
        /// The order with the background task that did the work; the work is done by then, so the
        /// task is already Complete.
        /// </summary>
        private Reply OrderResult(JsonObject order, string taskType)
        {
            var now = DateTimeOffset.UtcNow;
            var task = _store["BackgroundTasks"].Add(new JsonObject
            {
                ["TargetId"] = EntitySet.IdOf(order), ["TaskType"] = taskType, ["TaskState"] = "Complete",
                ["QueuedTime"] = now, ["StartTime"] = now, ["EndTime"] = now,
            });
            return new Reply(new JsonObject { ["BackgroundTaskId"] = EntitySet.IdOf(task), ["OrderDto"] = order });
        }

        /// <summary>
        /// A portal's cluster of tag reads: the tagged items move to the cluster's PlaceInId (when
        /// set) and the cluster is kept as a Cluster.
        /// </summary>
        private JsonObject ProcessCluster(JsonObject cluster, Guid? userId)
        {
            var placeId = Text(cluster, "PlaceInId");
            var tags = (ODataQuery.GetProperty(cluster, "Tags") as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(t => Text(t, "TagNumber")).ToHashSet(StringComparer.OrdinalIgnoreCase);
            var items = _store["Items"].All().Where(i => tags.Contains(Text(i, "TagNumber") ?? "")).ToList();
            var moving = items.Where(i => !string.IsNullOrEmpty(placeId) && !string.Equals(Text(i, "PlaceId"), placeId, StringComparison.OrdinalIgnoreCase)).ToList();
            foreach (var item in moving)
            {
                item["PlaceId"] = placeId;
                Prepare("Items", item);
                _store["Items"].Update(EntitySet.IdOf(item), item, userId);
            }

            _store["Clusters"].Add(cluster, userId);
            return new JsonObject { ["IsSuccess"] = true, ["ItemTagCount"] = items.Count, ["MovedItemsCount"] = moving.Count };
        }

        /// <summary>
        /// Marks the agent the token names (if any) as beating now.
        /// </summary>
        private Reply HeartBeat(Call call)
        {
            if (call.Claims.TryGetValue(TokenService.AgentClaim, out var text) && Guid.TryParse(text, out var agentId) && _store["Agents"].Get(agentId) != null)
            {
                _store["Agents"].Update(agentId, new JsonObject { ["LastHeartBeatDateTime"] = DateTimeOffset.UtcNow });
            }

            return new Reply(JsonValue.Create(true));
        }

        /// <summary>
        /// The order as OrderIntegrationDto: SKU lines as {Sku, counts, items} and unique items as {Item}.
        /// </summary>
        private JsonObject IntegrationOrder(JsonObject order)
        {
            var lineFields = new[] { "OrderSkuId", "RequiredCount", "AllocatedCount", "ReceivedCount", "PickSequence", "PackSequence", "AllocatedItems", "ReceivedItems" };
            var skus = new JsonArray();
            foreach (var line in (order["OrderSkuList"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var sku = new JsonObject(line.Where(p => !lineFields.Contains(p.Key)).Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())));
                var row = new JsonObject { ["Sku"] = sku };
                foreach (var field in lineFields.Where(f => line.ContainsKey(f)))
                {
                    row[field] = line[field]?.DeepClone();
                }

                skus.Add(row);
            }

            var uniques = new JsonArray();
            foreach (var item in (order["OrderItemList"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var copy = (JsonObject)item.DeepClone();
                copy["Sku"] = Guid.TryParse(Text(item, "SkuId"), out var skuId) ? _store["Skus"].Get(skuId) : null;
                copy["ExtendedPropertyList"] ??= new JsonArray();
                uniques.Add(new JsonObject { ["Item"] = copy, ["IsAllocated"] = item["IsAllocated"]?.DeepClone(), ["IsReceived"] = item["IsReceived"]?.DeepClone() });
            }

            JsonObject Place(string key) => Guid.TryParse(Text(order, key), out var placeId) ? _store["Places"].Get(placeId) : null;
            return new JsonObject
            {
                ["Id"] = EntitySet.IdOf(order), ["CustomerOrderNumber"] = Text(order, "CustomerOrderNumber"), ["OrderState"] = Text(order, "OrderState"),
                ["OrderType"] = Text(order, "OrderType"), ["Comments"] = Text(order, "Comments"), ["FromPlace"] = Place("FromPlaceId"), ["ToPlace"] = Place("ToPlaceId"),
                ["Skus"] = skus, ["UniqueItems"] = uniques,
            };
        }

        /// <summary>
        /// Reserves the next serial numbers of a SKU: SGTIN-96 EPCs (filter 1) when its company
        /// prefix and item reference make a GTIN, else 24 hex digits from the SKU id and serial.
        /// </summary>
        private Reply ReserveTags(Call call)
        {
            var sku = Require("Skus", ParseId(call.Args.FirstOrDefault()));
            if (call.Args.Length < 2 || !int.TryParse(call.Args[1], out var quantity) || quantity < 1 || quantity > 10000)
            {
                throw new ApiException(400, "InvalidValue", "The quantity must be 1 to 10000", "quantity");
            }

            long first;
            lock (_tagSerials)
            {
                _tagSerials.TryGetValue(EntitySet.IdOf(sku), out first);
                _tagSerials[EntitySet.IdOf(sku)] = first + quantity;
            }

            var gtin = Gtin(sku);
            var prefix = Text(sku, "CompanyPrefix");
            var tags = Enumerable.Range(1, quantity).Select(i => first + i).Select(serial => gtin == null
                ? EntitySet.IdOf(sku).ToString("N").Substring(0, 14).ToUpperInvariant() + serial.ToString("X10")
                : Sgtin96(prefix, gtin.Substring(0, 1) + gtin.Substring(1 + prefix.Length, 12 - prefix.Length), serial));
            return new Reply(new JsonObject { ["TagNumbers"] = new JsonArray(tags.Select(t => (JsonNode)t).ToArray()) });
        }

        /// <summary>
        /// SGTIN-96: header 0x30, filter 1, partition by company prefix length, prefix, item
        /// reference, 38-bit serial; as 24 upper-case hex digits.
        /// </summary>
        public static string Sgtin96(string companyPrefix, string itemReference, long serial)
        {
            var partition = 12 - companyPrefix.Length;
            var prefixBits = new[] { 40, 37, 34, 30, 27, 24, 20 }[partition];
            UInt128 value = 0x30;
            value = (value << 3) | 1;
            value = (value << 3) | (uint)partition;
            value = (value << prefixBits) | ulong.Parse(companyPrefix);
            value = (value << (44 - prefixBits)) | ulong.Parse(itemReference);
            value = (value << 38) | (ulong)serial;
            return value.ToString("X24");
        }

        private JsonObject Catalogue()
        {
            var templates = _store["LabelTemplates"].All();
            var stamp = string.Join(";", templates.Select(t => $"{EntitySet.IdOf(t)}:{Text(t, "EntityVersionNo")}"));
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(stamp))).Substring(0, 16);
            return new JsonObject { ["CatalogueHash"] = hash, ["LabelTemplates"] = Array(templates) };
        }

        /// <summary>
        /// The uploaded file of a label template named by an id anywhere in the path.
        /// </summary>
        private Reply LabelTemplateFile(Call call)
        {
            var ids = new[] { call.Action }.Concat(call.Args).SelectMany(s => s.Split('/', '?', '&', '=')).Select(s => Guid.TryParse(s, out var g) ? g : Guid.Empty);
            lock (_files)
            {
                var id = ids.FirstOrDefault(g => _files.ContainsKey(g));
                if (id == Guid.Empty)
                {
                    throw new ApiException(404, "ResourceNotFound", "No label template file at this address", "LabelTemplateUrl");
                }

                return new Reply(null) { File = _files[id].Data };
            }
        }

        /// <summary>
        /// Keeps an uploaded label template file: on the template named by OwnerId, else on a new
        /// template named after the file. Its LabelTemplateUrl then serves the file.
        /// </summary>
        private async Task<Reply> UploadLabelTemplateAsync(Call call)
        {
            var request = call.Http.Request;
            if (!request.HasFormContentType)
            {
                throw new ApiException(400, "InvalidUploadMedia", "A multipart form with a file is needed", "file");
            }

            var form = await request.ReadFormAsync();
            var file = form.Files.FirstOrDefault() ?? throw new ApiException(400, "InvalidUploadMedia", "No file in the upload", "file");
            var fields = form.ToDictionary(f => f.Key, f => f.Value.ToString(), StringComparer.OrdinalIgnoreCase);
            foreach (var json in form.Select(f => f.Value.ToString()).Where(v => v.TrimStart().StartsWith("{")))
            {
                foreach (var property in JsonNode.Parse(json, _nodeOptions) as JsonObject ?? new JsonObject())
                {
                    fields[property.Key] = property.Value?.ToString();
                }
            }

            using var memory = new MemoryStream();
            await file.CopyToAsync(memory);
            var owner = fields.TryGetValue("OwnerId", out var ownerText) && Guid.TryParse(ownerText, out var ownerId) ? _store["LabelTemplates"].Get(ownerId) : null;
            owner ??= _store["LabelTemplates"].Add(new JsonObject
            {
                ["Name"] = Path.GetFileNameWithoutExtension(file.FileName),
                ["Description"] = fields.TryGetValue("UserDescription", out var description) ? description : null,
                ["Type"] = Path.GetExtension(file.FileName).TrimStart('.'),
            }, call.UserId);
            var id = EntitySet.IdOf(owner);
            lock (_files)
            {
                _files[id] = (memory.ToArray(), file.FileName);
            }

            _store["LabelTemplates"].Update(id, new JsonObject
            {
                ["FriendlyName"] = file.FileName,
                ["LabelTemplateUrl"] = $"{request.Scheme}://{request.Host}/files/labeltemplates/{id}/{Uri.EscapeDataString(file.FileName)}",
            }, call.UserId);
            return new Reply(JsonValue.Create(true));
        }

        /// <summary>
        /// Runs an AdvancedSearchDto over the set named by the route (Items, Skus, Orders, ...):
        /// nested And/Or rule groups, sort orders, and 1-based pages of NumberRecords (0 = all).
        /// </summary>
        private Reply AdvancedSearch(Call call)
        {
            var body = call.BodyObject;
            var set = call.Action.Equals("itemstatehistory", StringComparison.OrdinalIgnoreCase) ? "ItemStateHistory"
                : call.Action.Equals("itemmovements", StringComparison.OrdinalIgnoreCase) ? "ItemMovements" : call.Action;
            IEnumerable<JsonObject> found = _store[set].All().Where(e => RuleMatches(e, ODataQuery.GetProperty(body, "CustomQuery") as JsonObject)).ToList();
            var paging = ODataQuery.GetProperty(body, "CustomPagingSorting") as JsonObject ?? new JsonObject();
            var sorts = (ODataQuery.GetProperty(paging, "SortOrders") as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .Select(s => $"{Text(s, "SortMapping") ?? Text(s, "ColumnName")} {(Text(s, "ColumnOrder") is "1" or "Descending" ? "desc" : "asc")}").ToList();
            if (sorts.Count > 0)
            {
                found = ODataQuery.OrderBy(found, string.Join(",", sorts.Select(s => s.Replace('.', '/'))));
            }

            var list = found.ToList();
            var size = int.TryParse(Text(paging, "NumberRecords"), out var n) ? n : 0;
            var pageNumber = Math.Max(1, int.TryParse(Text(paging, "PageNumber"), out var p) ? p : 1);
            var page = size > 0 ? list.Skip((pageNumber - 1) * size).Take(size) : list;
            return new Reply(PageResult(page, list.Count, null));
        }

        private static bool RuleMatches(JsonObject entity, JsonObject rule)
        {
            if (rule == null)
            {
                return true;
            }

            var rules = (ODataQuery.GetProperty(rule, "Rules") as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
            if (rules.Count > 0)
            {
                var or = Text(rule, "LogicalCondition") is "1" or "Or" or "or";
                return or ? rules.Any(r => RuleMatches(entity, r)) : rules.All(r => RuleMatches(entity, r));
            }

            var property = Text(rule, "Property");
            return string.IsNullOrEmpty(property) || Matches(entity, property, Text(rule, "Comparator") ?? "Equal", Text(rule, "Value"));
        }

        /// <summary>
        /// Imports item rows keyed by UniqueProperty. CreateOrUpdate (and any other operation)
        /// creates or updates, UpdateOnly skips unknown rows, CreateIgnoreExisting skips known rows,
        /// Delete removes. SkuNumber and rows with a TemplateField resolve to references by name (an
        /// empty one to none).
        /// </summary>
        private JsonObject ImportItems(JsonObject body, Guid? userId)
        {
            var family = _families.First(f => f.Plural == "Items");
            var unique = Text(body, "UniqueProperty") ?? "TagNumber";
            var operation = Text(body, "FileUploadOperation") switch { "1" or "UpdateOnly" => "UpdateOnly", "2" or "CreateIgnoreExisting" => "CreateIgnoreExisting", "3" or "Delete" => "Delete", _ => "CreateOrUpdate" };
            var results = new JsonArray();
            foreach (var row in (ODataQuery.GetProperty(body, "Entities") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var properties = (ODataQuery.GetProperty(row, "EntityProperties") as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
                var key = properties.Where(p => string.Equals(Text(p, "PropertyName"), unique, StringComparison.OrdinalIgnoreCase)).Select(p => Text(p, "PropertyValue")).FirstOrDefault() ?? "";
                try
                {
                    var entity = new JsonObject();
                    foreach (var property in properties)
                    {
                        var name = Text(property, "PropertyName");
                        var value = Text(property, "PropertyValue");
                        var field = ODataQuery.GetProperty(property, "TemplateField") as JsonObject;
                        if (name.Equals("SkuNumber", StringComparison.OrdinalIgnoreCase))
                        {
                            entity["SkuId"] = EntitySet.IdOf(_store["Skus"].All().FirstOrDefault(s => Text(s, "SkuNumber") == value) ?? throw new ApiException(400, "InvalidReference", $"No SKU {value}", name));
                        }
                        else if (field != null && !string.IsNullOrEmpty(Text(field, "MappedFieldName")))
                        {
                            // An item's template is its SKU.
                            var set = name is "AssignedPlace" or "Place" ? "Places" : name is "ParentItem" ? "Items" : name is "Template" ? "Skus" : name + "s";
                            var mapped = Text(field, "MappedFieldValue") ?? value;
                            if (string.IsNullOrEmpty(mapped))
                            {
                                // No value: the row sets no such reference.
                                continue;
                            }

                            var target = _store[set].All().FirstOrDefault(e => Text(e, Text(field, "MappedFieldName")) == mapped)
                                         ?? throw new ApiException(400, "InvalidReference", $"No {name} with {Text(field, "MappedFieldName")} {mapped}", name);
                            entity[name is "Template" ? "SkuId" : name + "Id"] = EntitySet.IdOf(target);
                        }
                        else if (!string.IsNullOrEmpty(value))
                        {
                            // An empty cell sets nothing.
                            entity[name] = value;
                        }
                    }

                    var existing = string.IsNullOrEmpty(key) ? null : _store["Items"].All().FirstOrDefault(i => Text(i, unique) == key);
                    string response;
                    if (operation == "Delete" || (existing == null && operation == "UpdateOnly") || (existing != null && operation == "CreateIgnoreExisting"))
                    {
                        var removed = operation == "Delete" && existing != null && _store["Items"].Remove(EntitySet.IdOf(existing));
                        results.Add(EntityResult(key, removed ? "Deleted" : "Skipped", removed ? "Success" : "Skipped"));
                        continue;
                    }

                    if (existing == null)
                    {
                        response = EntitySet.IdOf(Create(family, entity, userId)).ToString();
                    }
                    else
                    {
                        entity["Id"] = EntitySet.IdOf(existing);
                        response = EntitySet.IdOf(Update(family, entity, userId)).ToString();
                    }

                    results.Add(EntityResult(key, response, "Success"));
                }
                catch (ApiException e)
                {
                    results.Add(EntityResult(key, e.Message, "Error"));
                }
            }

            var failed = results.Any(r => Text((JsonObject)r, "Result") == "Error");
            return new JsonObject
            {
                ["Result"] = failed ? "Error" : "Success",
                ["Description"] = failed ? "Some rows were not imported" : $"{results.Count} rows imported",
                ["ResultItems"] = results,
            };
        }

        private static JsonObject EntityResult(string key, string response, string result) =>
            new JsonObject { ["UniqueProperty"] = key, ["Response"] = response, ["Result"] = result };
    }
}
