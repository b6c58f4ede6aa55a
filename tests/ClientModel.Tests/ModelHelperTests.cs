/*
 * Unit tests for the client model helpers. They cover merging write lists of extended properties
 * and tags into read lists with tracking states, building add and update DTOs from detail DTOs,
 * and comparing and reading typed extended-property values. They also cover a JSON enum converter
 * that falls back instead of throwing, and turning SKU file-import cells into typed values. Every
 * test builds its inputs in memory and checks the results directly. The only shared state is three
 * GUIDs that serve as extended-property ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.AppSettings;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Utilities;
using Xunit;

namespace ClientModel.Tests
{
    /// <summary>
    /// Extended-property and DTO helpers, the tolerant enum converter and the file-import value
    /// conversions.
    /// </summary>
    public class ModelHelperTests
    {
        /// <summary>
        /// Made once per run; the tests only need these ids to be distinct, so their values never
        /// matter.
        /// </summary>
        private static readonly Guid Colour = Guid.NewGuid();
        private static readonly Guid Size = Guid.NewGuid();
        private static readonly Guid Weight = Guid.NewGuid();

        [Fact]
        public void ItemExtendedPropertiesMergeIntoAddedModifiedAndDeleted()
        {
            // The read list is merged in place, so after the update call it holds both the old
            // entries and the new one, each with its state.
            var current = new List<ReadItemExtendedPropertyDto>
            {
                new ReadItemExtendedPropertyDto { Id = Guid.NewGuid(), ExtendedPropertyId = Colour, Value = "red" },
                new ReadItemExtendedPropertyDto { Id = Guid.NewGuid(), ExtendedPropertyId = Size, Value = "M" },
            };

            // The expected merge works like this: a write entry whose ExtendedPropertyId matches a
            // stored one updates the value and marks it Modified. A stored entry with no write
            // counterpart stays but is marked Deleted. An unknown id is appended and marked Added.
            current.UpdateItemExtendedProperties(new List<WriteItemExtendedPropertyDto>
            {
                new WriteItemExtendedPropertyDto { ExtendedPropertyId = Colour, Value = "blue" },
                new WriteItemExtendedPropertyDto { ExtendedPropertyId = Weight, Value = "2" },
            });

            // The assertion fixes the order too. Existing entries keep their place and new ones go
            // at the end, giving blue, M, 2.
            Assert.Equal(new[] { "blue:Modified", "M:Deleted", "2:Added" }, current.Select(p => p.Value + ":" + p.DbState));
        }

        [Fact]
        public void TagsAddedToAPlaceOrPersonPointAtTheirOwner()
        {
            var place = new PlaceDetailDto { Id = Guid.NewGuid() };
            place.PlaceTagList.Add(new TagDetailDto { Id = Guid.NewGuid(), TagNumber = "old" });

            // The owner is passed in so that added tags can carry its id. The existing tag, absent
            // from the write list, becomes Deleted rather than being removed.
            place.PlaceTagList.UpdateTagList(new List<WriteTagDto> { new WriteTagDto { TagNumber = "e200" } }, place);

            Assert.Equal("OLD:Deleted", place.PlaceTagList[0].TagNumber + ":" + place.PlaceTagList[0].DbState);
            var added = place.PlaceTagList[1];
            // The new tag points at the place, and PersonDetailDtoId stays null. The Guid? cast
            // only makes the tuple element types match.
            Assert.Equal(("E200", TrackingState.Added, place.Id, (Guid?)null), (added.TagNumber, added.DbState, added.PlaceDetailDtoId.Value, added.PersonDetailDtoId));

            var person = new PersonDetailDto { Id = Guid.NewGuid() };
            // Extended properties follow the same owner-passing rule: the added entry gets the
            // person's id as PersonDetailDtoId.
            person.PersonExtendedPropertyList.UpdateExtendedProperties(
                new List<WriteEntityExtendedPropertyDto> { new WriteEntityExtendedPropertyDto { ExtendedPropertyId = Colour, Value = "x" } }, person);
            Assert.Equal(person.Id, person.PersonExtendedPropertyList.Single().PersonDetailDtoId);
        }

        [Fact]
        public void UpdateDtosStartFromTheDetailsCurrentValues()
        {
            var place = new PlaceDetailDto { Id = Guid.NewGuid(), Name = "Store", Description = "Main" };
            place.PlaceExtendedPropertyList.Add(new ReadEntityExtendedPropertyDto { ExtendedPropertyId = Colour, Value = "red", ExtendedPropertyName = "Colour" });

            // Name is not given, so it keeps "Store". The empty description still replaces "Main",
            // so an empty string counts as a value. Extended properties are copied over with their
            // current values.
            var update = place.Update(updateDescription: "");
            Assert.Equal(("Store", "", "red"), (update.Name, update.Description, update.PlaceExtendedPropertyList.Single().Value));
            Assert.True(update.PlaceExtendedPropertyList.SetExtPropValue(place, "Colour", "blue"));
            Assert.False(update.PlaceExtendedPropertyList.SetExtPropValue(place, "Missing", "x"));
            Assert.Equal("blue", update.PlaceExtendedPropertyList.Single().Value);

            var item = new ItemDetailDto { Id = Guid.NewGuid(), Name = "Drill", SkuId = Guid.NewGuid(), ParentItemId = Guid.NewGuid() };
            item.ItemExtendedPropertyList.Add(new ReadItemExtendedPropertyDto { ExtendedPropertyId = Size, Value = "L" });
            // The constructor copies id, name, SKU id and extended values from the detail.
            // ParentItemId arrives as ParentId.
            var updateItem = new UpdateItemDto(item);
            Assert.Equal((item.Id, "Drill", item.SkuId, item.ParentItemId, "L"),
                (updateItem.Id, updateItem.Name, updateItem.SkuId, updateItem.ParentId, updateItem.ItemExtendedPropertyList.Single().Value));
        }

        [Fact]
        public void NewPersonGetsOneValuePerTemplateFieldAndItsTag()
        {
            // Two template fields of different data types. The person DTO is expected to get one
            // value per field, in template order.
            var template = new TemplateDetailDto { Id = Guid.NewGuid(), TemplateExtendedPropertyList = new List<TemplateExtendedPropertyDto>
            {
                new TemplateExtendedPropertyDto { ExtendedPropertyId = Colour, ExtendedPropertyDataType = TemplateDataTypes.Number },
                new TemplateExtendedPropertyDto { ExtendedPropertyId = Size, ExtendedPropertyDataType = TemplateDataTypes.String },
            } };

            // Random values are generated according to each field's data type. The only check is
            // that the Number field's text parses as an int.
            var person = new AddPersonDto(template, "Ann", "Lee", tagNumber: "e2001", populateRandomExtPropValues: true);

            Assert.Equal(template.Id, person.TemplateId);
            Assert.Equal("E2001", person.PersonTagList.Single().TagNumber);
            Assert.Equal(new[] { Colour, Size }, person.PersonExtendedPropertyList.Select(p => p.ExtendedPropertyId));
            Assert.True(int.TryParse(person.PersonExtendedPropertyList[0].Value, out _));
            // Without a tagNumber the tag list stays empty.
            Assert.Empty(new AddPersonDto(template).PersonTagList);
        }

        /// <summary>
        /// Each row is data type, left, right, operator and expected result, pinning the comparison
        /// as it behaves for each type. The date row shows both sides are taken as UTC instants, so
        /// 02:00 at +02:00 equals 00:00 given without an offset. The bool row shows that "yes" is
        /// not read as true.
        /// </summary>
        [Theory]
        [InlineData(TemplateDataTypes.String, "abc", "ABC", ComparisonType.Equal, true)]
        [InlineData(TemplateDataTypes.String, "10", "9", ComparisonType.GreaterThan, true)]
        [InlineData(TemplateDataTypes.String, "b", "a", ComparisonType.GreaterThan, false)]
        [InlineData(TemplateDataTypes.Number, "5", "5.0", ComparisonType.Equal, false)]
        [InlineData(TemplateDataTypes.Decimal, "1.008", "1.0", ComparisonType.LessThanOrEqual, true)]
        [InlineData(TemplateDataTypes.Date, "2020-01-01T02:00:00+02:00", "2020-01-01T00:00:00", ComparisonType.Equal, true)]
        [InlineData(TemplateDataTypes.Bool, "yes", "true", ComparisonType.Equal, false)]
        public void ExtendedPropertyValuesCompareByTheirDataType(TemplateDataTypes type, string left, string right, ComparisonType op, bool expected)
        {
            Assert.Equal(expected, ExtendedPropertyExtensions.CompareExtPropValues(type, left, right, op));
        }

        [Fact]
        public void TypedValuesAreReadFromTheStoredText()
        {
            var props = new List<ReadEntityExtendedPropertyDto>
            {
                new ReadEntityExtendedPropertyDto { ExtendedPropertyId = Colour, ExtendedPropertyName = "Count", ExtendedPropertyDataType = TemplateDataTypes.Number, Value = "42" },
                new ReadEntityExtendedPropertyDto { ExtendedPropertyId = Size, ExtendedPropertyName = "When", ExtendedPropertyDataType = TemplateDataTypes.Date, Value = "2020-05-06T07:08:09" },
            };

            // Values can be fetched by id or by name. Date values come back with Kind Utc.
            Assert.Equal(42, props.GetExtPropValue<int>(Colour));
            Assert.Equal(DateTimeKind.Utc, props.GetExtPropValue<DateTime>("When").Kind);
            // The untyped overload returns the stored text unchanged. An unknown name gives an
            // empty string rather than null or an exception.
            Assert.Equal("42", props.GetExtPropValue("Count"));
            Assert.Equal(string.Empty, props.GetExtPropValue("Missing"));
        }

        /// <summary>
        /// Gives the converter three shapes: a non-nullable enum without a fallback, a nullable
        /// enum, and a non-nullable enum with a fallback passed as an attribute argument.
        /// </summary>
        private class Holder
        {
            [JsonConverter(typeof(TolerantStringEnumConverter))]
            public InventoryStateType State { get; set; }

            [JsonConverter(typeof(TolerantStringEnumConverter))]
            public TagType? Tag { get; set; }

            [JsonConverter(typeof(TolerantStringEnumConverter), TagType.Barcode)]
            public TagType WithOverride { get; set; }
        }

        /// <summary>
        /// "In Progress" with a space maps to InProgress, so display text is accepted, and the
        /// number 4 maps by value. Unknown text and the out-of-range 99 fall back to Created. For
        /// the nullable property, "" and null give null. The override property uses Barcode for
        /// unknown text and for null. A property missing from the JSON keeps its default, because
        /// the converter never runs for it.
        /// </summary>
        [Theory]
        [InlineData("{\"State\":\"In Progress\"}", InventoryStateType.InProgress, null, (TagType)0)]
        [InlineData("{\"State\":\"Nonsense\",\"Tag\":\"\"}", InventoryStateType.Created, null, (TagType)0)]
        [InlineData("{\"State\":99,\"Tag\":null,\"WithOverride\":\"Nope\"}", InventoryStateType.Created, null, TagType.Barcode)]
        [InlineData("{\"State\":4,\"Tag\":\"Barcode\",\"WithOverride\":null}", InventoryStateType.ValidationFailed, TagType.Barcode, TagType.Barcode)]
        public void TolerantConverterFallsBackInsteadOfThrowing(string json, InventoryStateType state, TagType? tag, TagType withOverride)
        {
            var holder = JsonConvert.DeserializeObject<Holder>(json);
            Assert.Equal((state, tag, withOverride), (holder.State, holder.Tag, holder.WithOverride));
        }

        [Fact]
        public void EnumsWithTheConverterTravelAsTheirTextAndReadBackTolerantly()
        {
            // No converter is passed here, yet the display text with a space comes out. The
            // converter must therefore be declared on the enum type itself, which Json.NET
            // honours.
            Assert.Equal("\"Pending Approval\"", JsonConvert.SerializeObject(InventoryStateType.PendingApproval));

            var setting = JsonConvert.DeserializeObject<AppSettingPropertyDto>("{\"Key\":\"k\",\"DataType\":\"NoSuchType\",\"LookupType\":\"\"}");
            // An unknown DataType name becomes the zero value, and an empty LookupType becomes
            // null.
            Assert.Equal(((AppSettingDataType)0, (LookupOption?)null), (setting.DataType, setting.LookupType));
        }

        [Theory]
        [InlineData(SkuFileImportProperty.InnerQuantity, " 12 ", 12)]
        [InlineData(SkuFileImportProperty.UnitCost, "2.50", 2.5)]
        [InlineData(SkuFileImportProperty.AutoCreate, "Yes", true)]
        [InlineData(SkuFileImportProperty.SkuType, "Standard", SkuType.Standard)]
        [InlineData(SkuFileImportProperty.SkuType, "standardish", null)]
        [InlineData(SkuFileImportProperty.Name, "Shirt", "Shirt")]
        public void FileImportCellsBecomeThePropertysType(string property, string cell, object? expected)
        {
            var value = SkuFileImportProperty.ConvertValueToPropertyType(property, cell);
            Assert.Equal(expected is double d ? (object)(decimal)d : expected, value);
        }

        [Fact]
        public void FileImportRejectsUnreadableNumbersAndUnknownColumns()
        {
            // A number column with unreadable text throws FormatException. A column name the
            // importer does not know throws NotImplementedException.
            Assert.Throws<FormatException>(() => SkuFileImportProperty.ConvertValueToPropertyType(SkuFileImportProperty.LowerBound, "abc"));
            Assert.Throws<NotImplementedException>(() => SkuFileImportProperty.ConvertValueToPropertyType("Colour", "red"));
            // Columns map to dotted DTO property paths, here into the nested InnerSku.
            Assert.Equal("InnerSku.SkuEncodingType", SkuFileImportProperty.GetDtoPropertyName(SkuFileImportProperty.InnerEncodingType));
        }
    }
}
