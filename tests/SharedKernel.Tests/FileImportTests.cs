/*
 * Checks the string helpers used on imported files: GetKeyString turns a value into a comparison
 * key for its data type, the To... parsers fall back to defaults on bad input, dates come back as
 * UTC, and ExistsIn compares a value's key with a list of keys.
 */
using System;
using System.Collections.Generic;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.GlobalHelpers;
using Xunit;

namespace SharedKernel.Tests
{
    public class FileImportTests
    {
        [Theory]
        [InlineData("2.00", TemplateDataTypes.Decimal, "2.0")]
        [InlineData("007", TemplateDataTypes.Number, "7")]
        [InlineData("abc", TemplateDataTypes.Number, "0")]
        [InlineData("TRUE", TemplateDataTypes.Bool, "True")]
        [InlineData("yes", TemplateDataTypes.Bool, "False")]
        [InlineData("01/03/2024", TemplateDataTypes.ExpirationDate, "01/03/2024")]
        [InlineData("B2F8A8D0-5E0C-4E1A-9B7E-2F1C3D4E5F60", TemplateDataTypes.Place, "b2f8a8d0-5e0c-4e1a-9b7e-2f1c3d4e5f60")]
        [InlineData("Dock 1", TemplateDataTypes.Place, "Dock 1")]
        [InlineData(null, TemplateDataTypes.Decimal, null)]
        public void ImportedTextBecomesItsKey(string value, TemplateDataTypes type, string key)
        {
            // Keys are normalised per type: decimal 2.00 gives 2.0, number 007 gives 7, unparsable
            // numbers give 0, Bool accepts only true/false spellings, and a Place that parses as a
            // Guid becomes its lower-case form while other text stays as is; null stays null.
            Assert.Equal(key, value.GetKeyString(type));
        }

        [Fact]
        public void ReferenceWithMappedTypeUsesThatType()
        {
            // The second type decides the key, so 05 is keyed as the Number 5.
            Assert.Equal("5", "05".GetKeyString(TemplateDataTypes.Item, TemplateDataTypes.Number));
        }

        [Fact]
        public void DatesComeBackAsUtc()
        {
            var plain = "2024-03-01 10:00".ToDateTime();
            var withOffset = "2024-03-01T10:00:00+02:00".ToDateTime();

            // Text with no offset is kept as the same clock time marked UTC.
            Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc), plain);
            Assert.Equal(DateTimeKind.Utc, plain.Kind);
            // The +02:00 offset is taken off, so 10:00 becomes 08:00 UTC.
            Assert.Equal(new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc), withOffset);
            // Unparsable text gives MinValue, empty text gives null for the nullable form, and a
            // UTC date's key is ISO 8601 ending in Z.
            Assert.Equal(DateTime.MinValue, "never".ToDateTime());
            Assert.Null("".ToNullableDateTime());
            Assert.Equal("2024-03-01T10:00:00Z", plain.GetKeyString());
        }

        [Fact]
        public void BadValuesFallBackToDefaults()
        {
            Assert.Equal(Guid.Empty, "x".ToGuid());
            Assert.Equal(Guid.Empty, "x".ToNullableGuid());
            Assert.Null("".ToNullableGuid());
            Assert.Null("".ToNullableNumber());
            Assert.Equal(0m, "x".ToDecimal());
            // ToBool reads only true/false text, so 1 gives false.
            Assert.False("1".ToBool());
        }

        [Fact]
        public void ExistsInComparesKeysAndNullsOnlyAgainstAllNulls()
        {
            // 2m is keyed as 2.0, so it matches the list entry.
            Assert.True(((decimal?)2m).ExistsIn(new List<string> { "2.0" }));
            Assert.False(((long?)3).ExistsIn(new List<string> { "4" }));
            // A null value exists only in a list whose entries are all null; one non-null entry
            // makes it false.
            Assert.True(((string)null).ExistsIn(new List<string> { null, null }));
            Assert.False(((bool?)null).ExistsIn(new List<string> { null, "True" }));
        }
    }
}
