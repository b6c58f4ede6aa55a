// Stand-in for the Torrimex server (not here): the data it starts with (one user, one agent,
// places, a template, SKUs, an item, a reason and two orders) and the password check.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace TorrimexServer
{
    public partial class ServerApi
    {
        /// <summary>
        /// The organisation every seeded record belongs to.
        /// </summary>
        public static readonly Guid OrganisationId = new Guid("7d1c6a52-3f0e-4b8a-9a56-0c2f1e4b7a01");

        private readonly Dictionary<string, (string Hash, Guid PersonId, Guid UserId)> _credentials = new Dictionary<string, (string, Guid, Guid)>(StringComparer.OrdinalIgnoreCase);

        private void Seed(string adminPassword, string agentKey)
        {
            JsonObject Add(string set, JsonObject entity) => Create(_families.First(f => f.Plural == set), entity, null);

            var userId = Guid.NewGuid();
            var admin = Add("Persons", new JsonObject { ["GivenName"] = "Admin", ["Surname"] = "User", ["UserName"] = "admin", ["UserId"] = userId, ["OrganisationId"] = OrganisationId });
            _credentials["admin"] = (HashPassword(adminPassword), EntitySet.IdOf(admin), userId);
            _store["Agents"].Add(new JsonObject { ["Name"] = "Print Station 1", ["HardwareKey"] = agentKey, ["OrganisationId"] = OrganisationId });

            var warehouse = Add("Places", new JsonObject { ["Name"] = "Warehouse" });
            var store = Add("Places", new JsonObject { ["Name"] = "Store 1", ["ParentId"] = EntitySet.IdOf(warehouse) });
            var colour = Add("ExtendedProperties", new JsonObject { ["Name"] = "Colour", ["DataType"] = "String", ["TemplateType"] = "Item" });
            var template = Add("Templates", new JsonObject
            {
                ["Name"] = "Apparel", ["TemplateType"] = "Item",
                ["TemplateExtendedPropertyList"] = new JsonArray(new JsonObject { ["ExtendedPropertyId"] = EntitySet.IdOf(colour), ["ExtendedPropertyName"] = "Colour", ["ExtendedPropertyDataType"] = "String" }),
            });
            var skus = new[] { ("Blue Shirt M", "SKU-0001", "000001", "Blue"), ("Red Shirt L", "SKU-0002", "000002", "Red") }.Select(s =>
            {
                var sku = new JsonObject
                {
                    ["Name"] = s.Item1, ["SkuNumber"] = s.Item2, ["CompanyPrefix"] = "9312345", ["ItemReference"] = s.Item3, ["TemplateId"] = EntitySet.IdOf(template),
                    ["SkuType"] = "Standard", ["SkuEncodingType"] = "Sgtin", ["Description"] = s.Item1,
                    ["SkuExtendedPropertyList"] = new JsonArray(new JsonObject { ["ExtendedPropertyId"] = EntitySet.IdOf(colour), ["ExtendedPropertyName"] = "Colour", ["ExtendedPropertyDataType"] = "String", ["Value"] = s.Item4 }),
                };
                sku["BarcodeNumber"] = Gtin(sku);
                return Add("Skus", sku);
            }).ToList();
            var item = Add("Items", new JsonObject { ["SkuId"] = EntitySet.IdOf(skus[0]), ["PlaceId"] = EntitySet.IdOf(warehouse), ["TagNumber"] = Sgtin96("9312345", "000001", 999999), ["AssetNumber"] = "A-0001" });
            Add("Reasons", new JsonObject { ["ReasonCode"] = "DMG", ["Description"] = "Damaged", ["Scope"] = "Item" });
            Add("Orders", new JsonObject
            {
                ["CustomerOrderNumber"] = "PO-1001", ["OrderType"] = "Inbound", ["FromPlaceId"] = EntitySet.IdOf(warehouse), ["ToPlaceId"] = EntitySet.IdOf(store),
                ["OrderSkuList"] = new JsonArray(new JsonObject { ["SkuId"] = EntitySet.IdOf(skus[0]), ["RequiredCount"] = 5 }, new JsonObject { ["SkuId"] = EntitySet.IdOf(skus[1]), ["RequiredCount"] = 3 }),
            });
            Add("Orders", new JsonObject
            {
                ["CustomerOrderNumber"] = "TR-2001", ["OrderType"] = "Transfer", ["FromPlaceId"] = EntitySet.IdOf(warehouse), ["ToPlaceId"] = EntitySet.IdOf(store),
                ["OrderItemList"] = new JsonArray(new JsonObject { ["ItemId"] = EntitySet.IdOf(item) }),
            });
        }

        /// <summary>
        /// PBKDF2-SHA256 with a random salt, as "salt.hash" in base64.
        /// </summary>
        private static string HashPassword(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(salt) + "." + Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32));
        }

        private static bool VerifyPassword(string stored, string password)
        {
            var parts = stored?.Split('.');
            if (parts == null || parts.Length != 2 || password == null)
            {
                return false;
            }

            var hash = Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(parts[0]), 10000, HashAlgorithmName.SHA256, 32);
            return CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(parts[1]));
        }
    }
}
