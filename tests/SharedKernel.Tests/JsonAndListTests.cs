/*
 * Tests the GlobalHelpers extensions against small types declared in this class. The areas covered
 * are deep copy, JSON text compaction, strict and lenient conversion from JSON to a type
 * (including a MemoryStream sent as Base64), list chunking, CSV export and the de-duplicating list
 * helpers. Each test builds its own data, so the tests share no state and can run in any order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Navigator.SharedKernel.GlobalHelpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SharedKernel.Tests
{
    public class JsonAndListTests
    {
        /// <summary>
        /// Name has a private setter and Extra is typed object, so a copy that keeps both Name and
        /// the runtime type of Extra shows the copier writes non-public setters and keeps type
        /// information.
        /// </summary>
        public class Shape
        {
            public string Name { get; private set; }
            public List<int> Sizes { get; set; } = new List<int>();
            public object Extra { get; set; }
            public Shape WithName(string name) { Name = name; return this; }
        }

        public class Row
        {
            public string Sku { get; set; }
            public DateTime Printed { get; set; }
        }

        public class Blob
        {
            public MemoryStream Data { get; set; }
        }

        [Fact]
        public void DeepCopyKeepsPrivateSettersAndRuntimeTypesWithoutSharing()
        {
            // Name can only be set through WithName because its setter is private; Extra holds a
            // second Shape behind an object reference.
            var source = new Shape { Sizes = { 1, 2 }, Extra = new Shape().WithName("inner") }.WithName("outer");

            var copy = source.DeepCopy();
            // Adding to the copy's list and then checking that the source still holds only 1 and 2
            // shows the list instance is not shared.
            copy.Sizes.Add(3);

            Assert.NotSame(source, copy);
            Assert.Equal("outer", copy.Name);
            Assert.Equal("inner", Assert.IsType<Shape>(copy.Extra).Name);
            Assert.Equal(new[] { 1, 2 }, source.Sizes);
            // Assert.Throws matches the exact type, so the test expects a plain Exception, not a
            // subclass, when a null reference is copied.
            Assert.Throws<Exception>(() => ((Shape)null).DeepCopy());
        }

        [Fact]
        public void JsonTextIsCompactedAndOtherTextKept()
        {
            // Whitespace and line breaks between tokens are dropped, while values and their order
            // are kept.
            Assert.Equal("{\"a\":1,\"b\":[1,2]}", "{ \"a\": 1,\n \"b\": [1, 2] }".TryFormatJsonString());
            // Text that does not parse as JSON comes back unchanged, and null stays null.
            Assert.Equal("not json", "not json".TryFormatJsonString());
            Assert.Null(((string)null).TryFormatJsonString());
        }

        [Fact]
        public void TypeChecksRoundTripTheJson()
        {
            var exact = JObject.Parse("{\"Sku\":\"A1\",\"Printed\":\"2024-01-02T03:04:05\"}");
            var extra = JObject.Parse("{\"Sku\":\"A1\",\"Printed\":\"2024-01-02T03:04:05\",\"Other\":1}");

            // One property not on Row ("Other") makes IsOfType false and TryParse null, but ToType
            // still maps the known properties. ToType is therefore the lenient conversion of the
            // three.
            Assert.True(exact.IsOfType(typeof(Row)));
            Assert.False(extra.IsOfType(typeof(Row)));
            Assert.Equal("A1", exact.TryParse<Row>().Sku);
            Assert.Null(extra.TryParse<Row>());
            Assert.Equal("A1", ((Row)extra.ToType(typeof(Row))).Sku);
            // An int array cannot map to Row, so ToType returns null instead of throwing.
            Assert.Null(new[] { 1 }.ToType(typeof(Row)));
        }

        [Fact]
        public void MemoryStreamsTravelAsBase64()
        {
            // Data travels as the Base64 text of three UTF-8 bytes, and ToType has to rebuild a
            // MemoryStream holding those same bytes.
            var json = new JObject { ["Data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("tag")) };

            var back = (Blob)json.ToType(typeof(Blob));

            Assert.Equal("tag", Encoding.UTF8.GetString(back.Data.ToArray()));
        }

        [Fact]
        public void ChunkBySplitsInOrderWithARemainder()
        {
            // Ten items in chunks of four give 1–4, 5–8 and then the remainder 9 and 10.
            var chunks = Enumerable.Range(1, 10).ToList().ChunkBy(4);

            Assert.Equal(new[] { 4, 4, 2 }, chunks.Select(c => c.Count));
            Assert.Equal(new[] { 9, 10 }, chunks[2]);
            // On a List, a size of zero throws as soon as ChunkBy is called. On a plain
            // IEnumerable the call returns normally and the exception only appears when the result
            // is enumerated.
            Assert.Throws<DivideByZeroException>(() => new List<int> { 1 }.ChunkBy(0));
            var lazy = Enumerable.Range(1, 3).ChunkBy(0);
            Assert.Throws<DivideByZeroException>(() => lazy.ToList());
        }

        [Fact]
        public void CsvExportWritesHeaderAndDayFirstDates()
        {
            var rows = new[] { new Row { Sku = "A1", Printed = new DateTime(2024, 3, 1, 14, 5, 6) } };

            // A leading byte-order mark, if present, is trimmed before splitting on CRLF. Empty
            // entries are dropped, so a trailing line break adds no line.
            var lines = Encoding.UTF8.GetString(rows.GetCsvExport()).TrimStart('\uFEFF').Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal("Sku,Printed", lines[0]);
            // The day is written before the month and the time uses a 24-hour clock. StartsWith
            // allows anything to follow the time.
            Assert.StartsWith("A1,01/03/2024 14:05:06", lines[1]);
            // An empty input still yields exactly one line, the header.
            Assert.Single(Encoding.UTF8.GetString(new Row[0].GetCsvExport()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void ListHelpersKeepOneOfEach()
        {
            var rows = new List<Row> { new Row { Sku = "A" }, new Row { Sku = "B" }, new Row { Sku = "A" }, new Row { Sku = null }, new Row { Sku = null } };

            // The first occurrence of each key is kept, in the original order. Null counts as one
            // key, so the two null rows become one. The queryable overload takes the property name
            // as a string and must give the same result.
            Assert.Equal(new[] { "A", "B", null }, GenericListExtensions.DistinctBy(rows, r => r.Sku).Select(r => r.Sku));
            Assert.Equal(new[] { "A", "B", null }, rows.AsQueryable().DistinctBy("Sku").Select(r => r.Sku));

            var list = new List<int> { 1, 2 };
            // AddUnique returns false and leaves the list alone when the item is already present.
            // AddRangeUnique skips both existing items and repeats within its own input, so 3, 4,
            // 4 adds only 4.
            Assert.False(list.AddUnique(2));
            Assert.True(list.AddUnique(3));
            list.AddRangeUnique(new[] { 3, 4, 4 });
            Assert.Equal(new[] { 1, 2, 3, 4 }, list);

            // Every matching row is removed in place, not just the first, and the remaining rows
            // keep their order.
            rows.RemoveBy(r => r.Sku == "A");
            Assert.Equal(new[] { "B", null, null }, rows.Select(r => r.Sku));
        }
    }
}
