/*
 * Tests of the Torrimex.Common.Utilities extensions. They build label text from DTO properties,
 * named extended properties and inline Dynamic LINQ calls, turn an extended property's string
 * value into a typed value by its DataType, and shape strings with the helpers those inline calls
 * use.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;
using Torrimex.Common.Utilities;
using Xunit;

namespace Common.Tests
{
    public class ExtendedPropertyTests
    {
        /// <summary>
        /// Three extended properties are stored as strings and tagged with a long, a boolean and a
        /// date data type.
        /// </summary>
        private static ItemDetailDto Item() => new ItemDetailDto
        {
            Description = "Drill-Press-40",
            ItemExtendedPropertyList = new List<ReadItemExtendedPropertyDto>
            {
                new ReadItemExtendedPropertyDto { Name = "Weight", DataType = TemplateDataTypes.Long, Value = "42" },
                new ReadItemExtendedPropertyDto { Name = "Checked", DataType = TemplateDataTypes.Boolean, Value = "true" },
                new ReadItemExtendedPropertyDto { Name = "Bought", DataType = TemplateDataTypes.Date, Value = "2024-03-05" }
            }
        };

        [Fact]
        public void LabelTextIsBuiltFromPropertiesExtendedPropertiesAndDynamicLinqCalls()
        {
            // Each path fills one slot of the format. "ItemExtendedPropertyList.Weight" looks up
            // the extended property by name, and its "42" is swapped to "forty-two" by the
            // dictionary. The part between backslashes is a Dynamic LINQ call with the value as _,
            // and SplitAndGrab on "Drill-Press-40" at index 1 gives "Press". An unknown property
            // name comes back as the path text itself.
            var text = Item().BuildDtoOutputString(
                new List<string>
                {
                    "Description",
                    "ItemExtendedPropertyList.Weight",
                    "Description.\\DynamicLinqExtensions.SplitAndGrab(_, '-', 1)\\",
                    "ItemExtendedPropertyList.Missing"
                },
                "{0}|{1}|{2}|{3}",
                new Dictionary<string, string> { { "42", "forty-two" } });

            Assert.Equal("Drill-Press-40|forty-two|Press|ItemExtendedPropertyList.Missing", text);
        }

        [Fact]
        public void ExtendedPropertyValuesAreTypedByTheirDataType()
        {
            var item = Item();
            // Long parses to a long, Boolean to a bool (reached here through the object overload),
            // and Date to a UTC DateTime at midnight.
            Assert.Equal(42L, item.ItemExtendedPropertyList[0].GetExtPropValue());
            Assert.Equal(true, ((object)item.ItemExtendedPropertyList[1]).GetExtPropValue());
            Assert.Equal(new DateTime(2024, 3, 5, 0, 0, 0, DateTimeKind.Utc), item.ItemExtendedPropertyList[2].GetExtPropValue());
            // A value that does not parse as its type gives null; an unknown DTO gives null too.
            Assert.Null(new ReadItemExtendedPropertyDto { DataType = TemplateDataTypes.Long, Value = "x" }.GetExtPropValue());
            Assert.Null(new object().GetExtPropValue());
        }

        [Fact]
        public void DynamicLinqHelpersShapeValues()
        {
            // Lines are at most 7 characters, so "aaa bbb" (exactly 7) fits and "ccc" moves to a
            // second line.
            Assert.Equal(new List<string> { "aaa bbb", "ccc" }, "aaa bbb ccc".WordWrap(7));
            Assert.Equal("ccc", "aaa bbb ccc".WordWrapLine(7, 2));
            Assert.Equal("", "aaa bbb ccc".WordWrapLine(7, 0));
            Assert.Equal("12", "A-12".Match("([0-9]+)", 1));
            // When the pattern does not match, the input is returned unchanged.
            Assert.Equal("A-12", "A-12".Match("(Z)", 1));
            Assert.Equal(string.Empty, "a,b".SplitAndGrab(',', 5));
            Assert.Equal(7, "x".TryIntParseOrDefault(7));
        }
    }
}
