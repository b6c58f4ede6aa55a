using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using TorrimexServer;
using Xunit;

namespace TorrimexServer.Tests
{
    /// <summary>
    /// The stand-in server's own query rules: $filter, $orderby and paging, directly and over HTTP.
    /// </summary>
    public class ODataQueryTests
    {
        private static readonly Guid _placeId = new Guid("0b8f3c1e-6a0d-4e35-9d7a-1f2e3d4c5b6a");

        private static List<JsonObject> Rows() => new List<JsonObject>
        {
            Row("{'Name':'Blue Shirt','SkuNumber':'S-1','Count':5,'Active':true,'PlaceId':'0b8f3c1e-6a0d-4e35-9d7a-1f2e3d4c5b6a','DateCreated':'2024-01-10T00:00:00+00:00','State':'Open','Tags':[{'TagNumber':'A1'}]}"),
            Row("{'Name':'Red Shirt','SkuNumber':'S-2','Count':12,'Active':false,'PlaceId':null,'DateCreated':'2024-03-01T00:00:00+00:00','State':'Closed','Tags':[]}"),
            Row("{'Name':'Red Cap','SkuNumber':'S-3','Count':7.5,'Active':true,'DateCreated':'2023-12-31T23:00:00+00:00','State':'Open','Tags':[{'TagNumber':'B2'}]}"),
        };

        private static JsonObject Row(string json) => JsonNode.Parse(json.Replace('\'', '"')).AsObject();

        private static string[] Names(string filter) =>
            Rows().Where(ODataQuery.ParseFilter(filter)).Select(r => r["Name"].GetValue<string>()).ToArray();

        [Theory]
        [InlineData("Count eq 12", "Red Shirt")]
        [InlineData("Count ne 12 and Count ge 7.5", "Red Cap")]
        [InlineData("Count gt 5 and Count lt 12", "Red Cap")]
        [InlineData("Count le 5 or Active eq false", "Blue Shirt,Red Shirt")]
        [InlineData("(Name eq 'Red Cap' or Name eq 'Blue Shirt') and not (State eq 'Open' and Count gt 6)", "Blue Shirt")]
        [InlineData("PlaceId eq 0B8F3C1E-6A0D-4E35-9D7A-1F2E3D4C5B6A", "Blue Shirt")]
        [InlineData("PlaceId eq guid'0b8f3c1e-6a0d-4e35-9d7a-1f2e3d4c5b6a'", "Blue Shirt")]
        [InlineData("PlaceId eq null", "Red Shirt,Red Cap")]
        [InlineData("DateCreated ge 2024-01-01T00:00:00Z", "Blue Shirt,Red Shirt")]
        [InlineData("DateCreated lt datetimeoffset'2024-01-01T00:00:00Z'", "Red Cap")]
        [InlineData("State eq Torrimex.Client.Model.Enums.OrderStateType'Closed'", "Red Shirt")]
        [InlineData("contains(tolower(Name),'shirt') and not endswith(SkuNumber,'2')", "Blue Shirt")]
        [InlineData("startswith(concat(Name,SkuNumber),'RedS') or substringof('Cap',Name)", "Red Cap")]
        [InlineData("SkuNumber in ('S-1','S-3') and length(Name) eq 7", "Red Cap")]
        [InlineData("Tags/any(t: t/TagNumber eq 'B2') or Tags/any() eq false", "Red Shirt,Red Cap")]
        [InlineData("Name eq 'O''Neil'", "")]
        public void FilterSelectsMatchingRows(string filter, string expected)
        {
            Assert.Equal(expected.Split(',', StringSplitOptions.RemoveEmptyEntries), Names(filter));
        }

        [Theory]
        [InlineData("Name eq")]
        [InlineData("(Name eq 'x'")]
        [InlineData("unknownfn(Name) eq 1")]
        [InlineData("Name eq 'x' extra")]
        public void MalformedFiltersAreRejected(string filter)
        {
            Assert.Throws<FormatException>(() => ODataQuery.ParseFilter(filter));
        }

        [Fact]
        public void OrderByThenPagingCountsBeforeThePage()
        {
            var options = new Dictionary<string, string> { ["$filter"] = "Count gt 1", ["$orderby"] = "Active desc, Count asc", ["$skip"] = "1", ["$top"] = "1" };
            var (page, count, nextSkip) = ODataQuery.Apply(Rows(), k => options.TryGetValue(k, out var v) ? v : null);

            Assert.Equal(3, count);
            Assert.Equal("Red Cap", page.Single()["Name"].GetValue<string>());
            Assert.Equal(2, nextSkip);
            options["$skip"] = "2";
            Assert.Null(ODataQuery.Apply(Rows(), k => options.TryGetValue(k, out var v) ? v : null).NextSkip);
            options["$top"] = "-1";
            Assert.Throws<FormatException>(() => ODataQuery.Apply(Rows(), k => options.TryGetValue(k, out var v) ? v : null));
        }

        [Fact]
        public async Task ServerPagesWithNextLinkAndAnswersErrorsAsMessageArrays()
        {
            var app = Program.Build(new[] { "0", "--password", "secret" });
            await app.StartAsync();
            try
            {
                using var client = new HttpClient { BaseAddress = new Uri(Program.Address(app)) };
                var unauthorised = await client.GetAsync("api/skus/GetFilteredSkus");
                Assert.Equal(HttpStatusCode.Unauthorized, unauthorised.StatusCode);
                Assert.Equal("NotAuthorized", JsonNode.Parse(await unauthorised.Content.ReadAsStringAsync())[0]["ErrorCode"].GetValue<string>());

                var login = await client.PostAsync("Api/Authentication/Login", new StringContent("{\"Username\":\"admin\",\"Password\":\"secret\"}", Encoding.UTF8, "application/json"));
                var token = JsonNode.Parse(await login.Content.ReadAsStringAsync())["TokenGroup"]["Token"].GetValue<string>();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                var first = JsonNode.Parse(await client.GetStringAsync("Api/Skus/GetFilteredSkus?$filter=startswith(SkuNumber,'SKU-')&$orderby=SkuNumber desc&$top=1&$count=true"));
                Assert.Equal(2, first["Count"].GetValue<long>());
                Assert.Equal("SKU-0002", first["Items"][0]["SkuNumber"].GetValue<string>());
                var second = JsonNode.Parse(await client.GetStringAsync(first["NextPageLink"].GetValue<string>()));
                Assert.Equal("SKU-0001", second["Items"][0]["SkuNumber"].GetValue<string>());
                Assert.Null(second["NextPageLink"]);

                var bad = await client.GetAsync("Api/Skus/GetFilteredSkus?$filter=SkuNumber eq");
                Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
                Assert.Equal("InvalidValue", JsonNode.Parse(await bad.Content.ReadAsStringAsync())[0]["ErrorCode"].GetValue<string>());
            }
            finally
            {
                await app.StopAsync();
            }
        }
    }
}
