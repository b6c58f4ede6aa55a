/*
 * Runs each entity repo of the client through the same create, query, get, update and delete round
 * trip against the shared logged-in fixture. It also checks SKU advanced search, tag reservation,
 * and how server refusals become repo exceptions. Crud takes the repo's calls as delegates, plus a
 * selector for the summary's name field and a reader for the detail's, so one body serves every
 * entity type. Each caller passes a Unique name, so its name query can match only the entity it
 * just created.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Xunit;

namespace Client.Tests
{
    [Collection("client")]
    public class EntityRepoTests
    {
        private readonly ClientFixture _fixture;

        public EntityRepoTests(ClientFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Creates an entity, finds it by a name query, fetches it, updates it, deletes it and
        /// checks it is gone (the repo's exception with the server's 404).
        /// </summary>
        private static async Task Crud<TSummary, TDetail, TException>(string name,
            Func<string, Task<TDetail>> create, Func<IRestQuery<TSummary>, Task<PageResult<TSummary>>> query,
            System.Linq.Expressions.Expression<Func<TSummary, string>> nameOf, Func<Guid, Task<TDetail>> get,
            Func<Guid, string, Task<TDetail>> update, Func<Guid, Task<bool>> delete, Func<TDetail, string> readName)
            where TSummary : class
            where TDetail : Torrimex.Client.Model.Dto.EntityDtoBase
            where TException : WebRepoException
        {
            // The server must assign a non-empty id.
            var created = await create(name);
            Assert.NotEqual(Guid.Empty, created.Id);

            // The query filters on the selected field equalling the name. Both the page's Count
            // and its enumerated items must come to exactly one.
            var page = await query(QueryBuilder<TSummary>.NewQuery(nameOf, name).Build());
            Assert.Equal(1, page.Count);
            Assert.Single(page);

            Assert.Equal(name, readName(await get(created.Id)));
            // The update's own result is ignored; a fresh get confirms the change was stored.
            await update(created.Id, name + " v2");
            Assert.Equal(name + " v2", readName(await get(created.Id)));

            // Delete must report true, after which a get fails with the type's own exception
            // carrying the server's 404.
            Assert.True(await delete(created.Id));
            var gone = await Assert.ThrowsAsync<TException>(() => get(created.Id));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, gone.StatusCode);
        }

        /// <summary>
        /// Appends the first eight hex digits of a new GUID: Unique("PO") gives "PO " plus eight
        /// characters, 11 in all. This keeps repeated runs against the same server from colliding
        /// on the name query.
        /// </summary>
        private static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public async Task Skus()
        {
            var repo = _fixture.Get<ISkuRepo>();
            // SKUs use the same text for name and SKU number.
            await Crud<SkuSummaryDto, SkuDetailDto, SkuRepoException>(Unique("Sku"),
                n => repo.CreateSku(new AddSkuDto { Name = n, SkuNumber = n }), repo.QuerySkus, s => s.Name, repo.GetSku,
                (id, n) => repo.UpdateSku(new UpdateSkuDto { Id = id, Name = n }), repo.DeleteSku, d => d.Name);
        }

        [Fact]
        public async Task Items()
        {
            var repo = _fixture.Get<IItemRepo>();
            // Items need an existing SKU, so the first one the server lists is used, and the
            // update sends its id again.
            var sku = (await _fixture.Get<ISkuRepo>().QuerySkus()).First();
            await Crud<ItemSummaryDto, ItemDetailDto, ItemRepoException>(Unique("Item"),
                n => repo.CreateItem(new AddItemDto { Name = n, SkuId = sku.Id, Quantity = 1 }), repo.QueryItems, i => i.Name, repo.GetItemDetail,
                (id, n) => repo.UpdateItem(new UpdateItemDto { Id = id, Name = n, SkuId = sku.Id }), repo.DeleteItem, d => d.Name);
        }

        [Fact]
        public async Task Places()
        {
            var repo = _fixture.Get<IPlaceRepo>();
            // The place repo's delete is named Delete and its get is GetPlaceById.
            await Crud<PlaceSummaryDto, PlaceDetailDto, PlaceRepoException>(Unique("Place"),
                n => repo.CreatePlace(new AddPlaceDto { Name = n }), repo.QueryPlaces, p => p.Name, repo.GetPlaceById,
                (id, n) => repo.UpdatePlace(new UpdatePlaceDto { Id = id, Name = n }), repo.Delete, d => d.Name);
        }

        [Fact]
        public async Task Persons()
        {
            var repo = _fixture.Get<IPersonRepo>();
            // Persons are matched and renamed by GivenName.
            await Crud<PersonSummaryDto, PersonDetailDto, PersonRepoException>(Unique("Person"),
                n => repo.CreatePerson(new AddPersonDto { GivenName = n }), repo.QueryPersons, p => p.GivenName, repo.GetPersonById,
                (id, n) => repo.UpdatePerson(new UpdatePersonDto { Id = id, GivenName = n }), repo.DeletePerson, d => d.GivenName);
        }

        [Fact]
        public async Task Orders()
        {
            var repo = _fixture.Get<IOrderRepo>();
            // Orders carry no name, so CustomerOrderNumber is the field matched and updated.
            await Crud<OrderSummaryDto, OrderDetailDto, OrderRepoException>(Unique("PO"),
                n => repo.CreateOrder(new AddOrderDto { CustomerOrderNumber = n }), repo.QueryOrders, o => o.CustomerOrderNumber, repo.GetOrderById,
                (id, n) => repo.UpdateOrder(new UpdateOrderDto { Id = id, CustomerOrderNumber = n }), repo.DeleteOrder, d => d.CustomerOrderNumber);
        }

        [Fact]
        public async Task Templates()
        {
            var repo = _fixture.Get<ITemplateRepo>();
            await Crud<TemplateSummaryDto, TemplateDetailDto, TemplateRepoException>(Unique("Template"),
                n => repo.CreateTemplate(new AddTemplateDto { Name = n }), repo.QueryTemplates, t => t.Name, repo.GetTemplateById,
                (id, n) => repo.UpdateTemplate(new UpdateTemplateDto { Id = id, Name = n }), repo.DeleteTemplate, d => d.Name);
        }

        [Fact]
        public async Task Reasons()
        {
            var repo = _fixture.Get<IReasonRepo>();
            // Reasons use ReasonCode. The one-letter prefix keeps the code at 10 characters: "R",
            // a space and eight hex digits.
            await Crud<ReasonSummaryDto, ReasonDetailDto, ReasonRepoException>(Unique("R"),
                n => repo.CreateReason(new AddReasonDto { ReasonCode = n }), repo.QueryReasons, r => r.ReasonCode, repo.GetReasonById,
                (id, n) => repo.UpdateReason(new UpdateReasonDto { Id = id, ReasonCode = n }), repo.DeleteReason, d => d.ReasonCode);
        }

        [Fact]
        public async Task AdvancedSearchFindsSkusByRule()
        {
            // The rule asks for a SKU number equal to "SKU-0002", on the first page of up to 10
            // records.
            var search = new AdvancedSearchDto
            {
                CustomQuery = new CustomDetailedQueryDto { Property = "SkuNumber", Comparator = ComparisonType.Equal, Value = "SKU-0002" },
                CustomPagingSorting = new SortingPagingDto { PageNumber = 1, NumberRecords = 10 }
            };

            var found = await _fixture.Get<IAdvancedSearchRepo>().SearchSkus(search);

            // Exactly one match, named "Red Shirt L", is expected from the server's data.
            Assert.Equal("Red Shirt L", Assert.Single(found).Name);
        }

        [Fact]
        public async Task TagsAreReservedForASku()
        {
            // Looks SKU-0001 up by number and expects a single match.
            var sku = (await _fixture.Get<ISkuRepo>().QuerySkus(QueryBuilder<SkuSummaryDto>.NewQuery(s => s.SkuNumber, "SKU-0001").Build())).Single();

            // Two reservations for the same SKU, of 2 and 1 tags, must yield 3 distinct numbers,
            // so the second call never reuses a tag from the first.
            var first = await _fixture.Get<ITagReservationRepo>().ReserveTagsForSku(sku.Id, 2);
            var second = await _fixture.Get<ITagReservationRepo>().ReserveTagsForSku(sku.Id, 1);

            var tags = first.TagNumbers.Concat(second.TagNumbers).ToList();
            Assert.Equal(3, tags.Distinct().Count());
            // Each tag must be "30" followed by 22 uppercase hex digits, 24 characters in all.
            Assert.All(tags, t => Assert.Matches("^30[0-9A-F]{22}$", t));
        }

        [Fact]
        public async Task ServerRefusalsBecomeTheRepoException()
        {
            // An item without a SkuId is refused with 400. The exception keeps the server's single
            // message, with its MissingRequiredField code and the field name.
            var missing = await Assert.ThrowsAsync<ItemRepoException>(() => _fixture.Get<IItemRepo>().CreateItem(new AddItemDto { Name = "no sku" }));
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, missing.StatusCode);
            Assert.Equal(Navigator.SharedKernel.Enums.CustomResponseCodes.MissingRequiredField, Assert.Single(missing.ServerMessages).ErrorCode);
            Assert.Equal("SkuId", missing.ServerMessages[0].Field);

            // The 404 of the barcode lookup becomes a SkuRepoException, which the print
            // program's lookup falls back from.
            var notFound = await Assert.ThrowsAsync<SkuRepoException>(() => _fixture.Get<ISkuRepo>().GetSkuWithBarcode("0000000000000"));
            // The exception keeps the lookup's 404 status.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, notFound.StatusCode);
        }
    }
}
