/*
 * Checks how integration DTOs read and write JSON with Json.NET: an order as sent by the server,
 * extended property values typed by their declared data type, and the IntegrationDto envelope with
 * inline or large payloads. Enums are read from names and written back as names. The envelope is
 * round-tripped through SerializeObject and DeserializeObject to show that the routing fields
 * taken from a domain event survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Events.NotificationEvents;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SharedKernel.Tests
{
    public class IntegrationDtoTests
    {
        /// <summary>
        /// Lines are out of PackSequence order, RequiredCount 10.7 is fractional, SKU-A has
        /// extended properties and order-line properties while SKU-B has neither, and the Due value
        /// carries a +02:00 offset.
        /// </summary>
        private const string OrderJson = @"{
  ""Id"": ""3f0c1b7e-8d7a-4b8e-9f3a-2b8c6d4e1a10"",
  ""CustomerOrderNumber"": ""PO-1001"",
  ""OrderType"": ""Transfer"",
  ""OrderState"": ""Allocated"",
  ""OrderStatus"": ""Ready"",
  ""ToPlace"": { ""Name"": ""Store 7"" },
  ""Skus"": [
    { ""PackSequence"": 2, ""RequiredCount"": 3,
      ""Sku"": { ""SkuNumber"": ""SKU-B"", ""EncodingType"": ""Grai"", ""SkuType"": ""Kanban"", ""ExtendedPropertyList"": [] } },
    { ""PackSequence"": 1, ""RequiredCount"": 10.7,
      ""Sku"": { ""SkuNumber"": ""SKU-A"", ""EncodingType"": ""Sgtin"",
        ""ExtendedPropertyList"": [
          { ""ExtendedPropertyName"": ""Colour"", ""ExtendedPropertyDataType"": ""String"", ""ExtendedPropertyValue"": ""Red"" },
          { ""ExtendedPropertyName"": ""Weight"", ""ExtendedPropertyDataType"": ""Decimal"", ""ExtendedPropertyValue"": ""1.5"" } ] },
      ""OrderSkuExtendedProperties"": [
        { ""Operator"": ""="", ""ExtendedProperty"": { ""ExtendedPropertyName"": ""Due"", ""ExtendedPropertyDataType"": ""Date"", ""ExtendedPropertyValue"": ""2024-05-01T09:00:00+02:00"" } } ] }
  ],
  ""UniqueItems"": [ { ""PackSequence"": 1, ""Item"": { ""Name"": ""Pallet 1"", ""State"": ""Missing"" } } ]
}";

        [Fact]
        public void OrderFromServerReadsAsTheExportReadsIt()
        {
            var order = JsonConvert.DeserializeObject<OrderIntegrationDto>(OrderJson);

            Assert.Equal(OrderType.Transfer, order.OrderType);
            Assert.Equal(OrderStateType.Allocated, order.OrderState);
            // Sorting by PackSequence puts SKU-A first whatever the JSON order.
            var lines = order.Skus.OrderBy(o => o.PackSequence).ToList();
            Assert.Equal(new[] { "SKU-A", "SKU-B" }, lines.Select(l => l.Sku.SkuNumber));
            Assert.Equal(SkuType.Kanban, lines[1].Sku.SkuType);
            // Weight is declared Decimal, so GetValue gives 1.5 as a decimal.
            Assert.Equal(1.5m, lines[0].Sku.ExtendedPropertyList.First(p => p.ExtendedPropertyName.ToLower() == "weight").GetValue());
            // The Due value at 09:00 +02:00 comes back as 07:00 UTC.
            Assert.Equal(new DateTime(2024, 5, 1, 7, 0, 0, DateTimeKind.Utc), lines[0].OrderSkuExtendedProperties.Select(t => t.ExtendedProperty).Single().GetValue());
            // SKU-B has no OrderSkuExtendedProperties in the JSON yet reads as an empty list, not
            // null.
            Assert.Empty(lines[1].OrderSkuExtendedProperties);
            Assert.Equal("Pallet 1", order.UniqueItems.Single().Item.Name);
            Assert.Equal("Store 7", order.ToPlace.Name);

            var written = JObject.FromObject(order);
            Assert.Equal("Transfer", (string)written["OrderType"]);
            // Skus[0] is SKU-B here because the unsorted order keeps the JSON order, and its
            // encoding is written back as the name Grai.
            Assert.Equal("Grai", (string)written["Skus"][0]["Sku"]["EncodingType"]);
        }

        [Theory]
        [InlineData("Number", "42", 42L)]
        [InlineData("Number", "4.2", null)]
        [InlineData("Bool", "true", true)]
        [InlineData("Bool", "1", null)]
        [InlineData("SelectList", "Large", "Large")]
        [InlineData("string", "x", null)]
        public void ExtendedPropertyValueFollowsItsDataType(string dataType, string value, object expected)
        {
            var property = new IntegrationExtendedProperty { ExtendedPropertyDataType = dataType, ExtendedPropertyValue = value };

            // Number gives a long only for whole numbers, Bool only for true/false, SelectList
            // keeps the text, and the data type "string" gives null.
            Assert.Equal(expected, property.GetValue());
        }

        [Fact]
        public void ReferencePropertyGivesTheAttachedRecord()
        {
            var place = new PlaceIntegrationDto { Name = "Dock" };

            // Place returns the attached PlaceIntegrationDto instance itself; Item with no
            // attached record gives null even though a value is set.
            Assert.Same(place, new IntegrationExtendedProperty { ExtendedPropertyDataType = "Place", Place = place }.GetValue());
            Assert.Null(new IntegrationExtendedProperty { ExtendedPropertyDataType = "Item", ExtendedPropertyValue = "x" }.GetValue());
        }

        [Fact]
        public async Task EnvelopeCarriesEventRoutingAndPayloadThroughJson()
        {
            var domainEvent = new ItemTagChangeNotificationEvent(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), SourceType.Portal);
            domainEvent.ListenerAgents.Add(Guid.NewGuid());
            // The envelope takes MessageId, OrganisationId, ListenerAgents and SourceType from the
            // event and NotificationType from the preference passed in.
            var envelope = new IntegrationDto<SkuIntegrationDto>(domainEvent, FileIntegrationPreferenceType.ItemTagChange);
            envelope.AddPayloadCollection(new[] { new SkuIntegrationDto { SkuNumber = "SKU-A" } }.ToIntegrationPayload());

            var back = JsonConvert.DeserializeObject<IntegrationDto<SkuIntegrationDto>>(JsonConvert.SerializeObject(envelope));

            Assert.Equal(domainEvent.Id, back.MessageId);
            Assert.Equal(domainEvent.OrganisationId, back.OrganisationId);
            Assert.Equal(domainEvent.ListenerAgents, back.ListenerAgents);
            Assert.Equal(SourceType.Portal, back.SourceType);
            Assert.Equal(FileIntegrationPreferenceType.ItemTagChange, back.NotificationType);
            // Only an inline collection was added, so HasLargePayload is false and GetPayload
            // reads the inline list.
            Assert.False(back.HasLargePayload);
            Assert.Equal("SKU-A", (await back.GetPayload()).Single().Payload.SkuNumber);
        }

        [Fact]
        public async Task LargePayloadIsPreferredAndBadOneGivesNull()
        {
            var inline = new List<IntegrationPayload<string>> { new IntegrationPayload<string>("inline") };
            var large = JsonConvert.SerializeObject(new[] { new IntegrationPayload<string>("large") });
            var envelope = new IntegrationDto<string>();
            envelope.AddPayloadCollection(inline);

            // A large payload that has a value is used instead of the inline collection.
            envelope.AddLargePayload(new LargeMessagePayload { HasValue = true, Value = Task.FromResult(large) });
            Assert.Equal("large", (await envelope.GetPayload()).Single().Payload);

            // Large JSON that cannot be parsed makes GetPayload return null instead of throwing.
            envelope.AddLargePayload(new LargeMessagePayload { HasValue = true, Value = Task.FromResult("{broken") });
            Assert.Null(await envelope.GetPayload());

            // Replacing the large payload with one without a value brings back the inline list.
            envelope.AddLargePayload(new LargeMessagePayload { HasValue = false });
            Assert.Equal("inline", (await envelope.GetPayload()).Single().Payload);
        }
    }
}
