/*
 * Tests of the OData query strings QueryBuilder produces: paging with $top and $skip, $filter text
 * with groups, operators and literal formatting, and $orderby. They also cover continuation after
 * a page, RestQuery's last-sync parameter, and the rule tree built by AdvancedSearchQueryBuilder.
 * Queries are built fluently: NewQuery, then conditions, groups, ordering and paging, then Build.
 * AsRestQuery then renders the final string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Xunit;

namespace ClientModel.Tests
{
    /// <summary>
    /// The OData strings the repos send, built the way their callers build them.
    /// </summary>
    public class QueryBuilderTests
    {
        /// <summary>
        /// Has a +2 hour offset. Filters write it in UTC, so hour 03 appears as 01, with seven
        /// fractional digits and a Z suffix.
        /// </summary>
        private static readonly DateTimeOffset Since = new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.FromHours(2));

        [Fact]
        public void OfflineSyncPageAsksForRecordsChangedSinceTheLastSync()
        {
            // The first Or has nothing before it, so no operator is written ahead of it. Take sets
            // $top, and $skip starts at 0. Next() moves skip on by one page: 0 + 50 = 50.
            var query = QueryBuilder<ItemSummaryDto>.NewQuery()
                .Take(50)
                .OrderBy(e => e.DateLastModified)
                .Or(e => e.DateCreated, Since, ComparisonOperator.GreaterThan)
                .Or(e => e.DateLastModified, Since, ComparisonOperator.GreaterThan)
                .Build();

            Assert.Equal("?$top=50&$skip=0&$filter=DateCreated gt 2020-01-02T01:04:05.0000000Z or DateLastModified gt 2020-01-02T01:04:05.0000000Z&$orderby=DateLastModified asc",
                query.AsRestQuery());
            Assert.Equal(50, query.Next().Skip);
        }

        [Fact]
        public void GroupsJoinWithTheOperatorTheyOpenWith()
        {
            // Conditions added with Or inside the group join with "or". The closed group is put in
            // parentheses, and the following And joins it with "and".
            var collections = QueryBuilder<CollectionSummaryDto>.NewQuery()
                .OpenGroup()
                .Or(e => e.DateCreated, Since, ComparisonOperator.GreaterThanOrEqual)
                .Or(e => e.DateLastModified, Since, ComparisonOperator.GreaterThanOrEqual)
                .CloseGroup()
                .And(c => c.Active, true, ComparisonOperator.Equal)
                .OrderBy(c => c.DateLastModified, OrderOperator.Ascending)
                .Build().AsRestQuery();
            Assert.Contains("$filter=(DateCreated ge 2020-01-02T01:04:05.0000000Z or DateLastModified ge 2020-01-02T01:04:05.0000000Z) and Active eq true&", collections);

            // The concatenated properties render as concat(CompanyPrefix,ItemReference), and
            // Contains renders as contains(field,'value'). OrOpenGroup joins the group to what
            // came before with "or". With no Take call the page size is 100.
            var skus = QueryBuilder<SkuSummaryDto>
                .NewQuery(s => s.CompanyPrefix + s.ItemReference, "0614141", ComparisonOperator.Contains)
                .OrOpenGroup()
                .And(p => p.CompanyPrefix + p.ItemReference, "0614141", ComparisonOperator.GreaterThanOrEqual)
                .And(p => p.CompanyPrefix + p.ItemReference, "", ComparisonOperator.NotEquals)
                .CloseGroup()
                .Build().AsRestQuery();
            Assert.Equal("?$top=100&$skip=0&$filter=contains(concat(CompanyPrefix,ItemReference),'0614141') or " +
                         "(concat(CompanyPrefix,ItemReference) ge '0614141' and concat(CompanyPrefix,ItemReference) ne '')", skus);
        }

        [Fact]
        public void EmptyAndUnbalancedGroupsStillGiveAValidFilter()
        {
            // The stray CloseGroup is ignored and the empty And group writes nothing. The Or group
            // left open is closed at Build. With no operator given, equality (eq) is used.
            var query = QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Name, "a")
                .CloseGroup()
                .AndOpenGroup().CloseGroup()
                .OrOpenGroup().And(i => i.AssetNumber, "b")
                .Build().AsRestQuery();

            Assert.EndsWith("$filter=Name eq 'a' or (AssetNumber eq 'b')", query);
        }

        [Fact]
        public void ValuesAreWrittenAsODataLiterals()
        {
            // Guids are written unquoted, and a nullable Guid with a value works the same way.
            var id = Guid.Parse("5b1f2c4e-0000-4000-8000-000000000001");
            Guid? entityId = id;

            Assert.EndsWith($"$filter=Id eq {id}", QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Id, entityId, ComparisonOperator.EqualTo).Build().AsRestQuery());
            // A quote inside a string literal is doubled, as OData requires.
            Assert.EndsWith("$filter=Name eq 'O''Brien'", QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Name, "O'Brien").Build().AsRestQuery());
            // Enum values are written as their quoted member names.
            Assert.EndsWith("$filter=OrderState ne 'Active' and OrderState ne 'PartFilled'",
                QueryBuilder<OrderSummaryDto>.NewQuery(s => s.OrderState, OrderStateType.Active, ComparisonOperator.NotEquals)
                    .And(s => s.OrderState, OrderStateType.PartFilled, ComparisonOperator.NotEquals).Build().AsRestQuery());
            // A ToLower call in the expression becomes tolower(), and Like renders as contains.
            Assert.EndsWith("$filter=OrderState eq 'Active' and contains(tolower(CustomerOrderNumber),'po-1')",
                QueryBuilder<OrderSummaryDto>.NewQuery(s => s.OrderState, OrderStateType.Active, ComparisonOperator.Equal)
                    .And(s => s.CustomerOrderNumber.ToLower(), "po-1", ComparisonOperator.Like).Build().AsRestQuery());
            // Decimals are written unquoted. Not adds its condition with "and" and wraps it as not
            // (...).
            Assert.EndsWith("$filter=UnitCost le 2.5 and not (startswith(Name,'x'))",
                QueryBuilder<ItemSummaryDto>.NewQuery(i => i.UnitCost, 2.5m, ComparisonOperator.LessThanOrEqual)
                    .Not(i => i.Name, "x", ComparisonOperator.StartsWith).Build().AsRestQuery());
            // The PropertyInfo overload with an object value still quotes the string.
            Assert.EndsWith("$filter=SkuNumber eq '123'",
                QueryBuilder<SkuSummaryDto>.NewQuery(typeof(SkuSummaryDto).GetProperty("SkuNumber"), (object)"123").Build().AsRestQuery());
        }

        [Fact]
        public void TakeAllAsksForEveryRecordAndAShortPageEndsPaging()
        {
            // TakeAll sets $top to int.MaxValue. A nullable enum holding a value renders like a
            // plain enum.
            var query = QueryBuilder<ExtendedPropertySummaryDto>
                .NewQuery(t => t.TemplateType, (TemplateFor?)TemplateFor.Item).TakeAll().Build();
            Assert.Equal($"?$top={int.MaxValue}&$skip=0&$filter=TemplateType eq 'Item'", query.AsRestQuery());

            var fullPage = new List<ItemSummaryDto> { new ItemSummaryDto(), new ItemSummaryDto() };
            var paged = QueryBuilder<ItemSummaryDto>.NewQuery().Take(2).Build();
            // The page is full, 2 of 2, so a continuation query follows with skip 0 + 2 = 2.
            var first = fullPage.AsQueryResult(paged);
            Assert.Equal(2, first.ContinuationQuery.Skip);
            Assert.True(first.Lite.HasResults);

            // One item against a page size of 2 is a short page, so there is no continuation. The
            // third constructor argument, 3, surfaces as TotalRecords.
            var last = new PageResult<ItemSummaryDto>(fullPage.Take(1), null, 3).AsQueryResult(paged);
            Assert.Null(last.ContinuationQuery);
            Assert.Equal(3, last.Lite.TotalRecords);
        }

        [Fact]
        public void RestQueryCarriesTheLastSyncFilterOnce()
        {
            // The key is added twice, and only the last value is kept. It goes out as its own
            // query parameter, outside $filter.
            var query = new RestQuery<ItemSummaryDto>();
            query.AddFilter(QueryConstant.FILTER_LAST_SYNC_DATE, 0L);
            query.AddFilter(QueryConstant.FILTER_LAST_SYNC_DATE, 1577836800000L);

            Assert.Equal("?$top=100&$skip=0&lastSyncDate=1577836800000", query.AsRestQuery());
        }

        [Fact]
        public void AdvancedSearchNestsGroupsIntoRules()
        {
            // NewOrQuery makes Or the root condition, with Name as its first rule. OpenAndGroup
            // adds a nested rule whose children join with And, and CloseGroup returns to the root.
            // A string-named parameter given ExtendedPropertyType.Number becomes the property path
            // Fields.ExtendedPropertyNumberValue.
            var dto = AdvancedSearchQueryBuilder<ItemSummaryDto>
                .NewOrQuery(i => i.Name, "a", ComparisonType.Equal)
                .OpenAndGroup()
                .AddParameter(i => i.Quantity, 2m, ComparisonType.GreaterThan)
                .AddParameter("Fields", 5, ComparisonType.LessThan, ExtendedPropertyType.Number)
                .CloseGroup()
                .Build();

            Assert.Equal(LogicalCondition.Or, dto.LogicalCondition);
            Assert.Equal("Name", dto.Rules[0].Property);
            var group = dto.Rules[1];
            Assert.Equal(LogicalCondition.And, group.LogicalCondition);
            Assert.Equal(new[] { "Quantity:2", "Fields.ExtendedPropertyNumberValue:5" },
                group.Rules.Select(r => r.Property + ":" + r.Value));
        }

        [Fact]
        public void FieldsNamedAtRunTimeFilterWhateverTheirType()
        {
            // Builds a property expression from a name known only at run time. With object-typed
            // values, the literal is still formatted by the value's runtime type: the decimal is
            // unquoted and the string is quoted.
            var quantity = ExpressionBuilder.BuildPropertyExpression<ItemSummaryDto>("Quantity");
            var name = ExpressionBuilder.BuildPropertyExpression<ItemSummaryDto>("Name");

            Assert.EndsWith("$filter=Quantity gt 2 and Name eq 'a'",
                QueryBuilder<ItemSummaryDto>.NewQuery(quantity, (object)2m, ComparisonOperator.GreaterThan)
                    .And(name, (object)"a").Build().AsRestQuery());

            var dto = AdvancedSearchQueryBuilder<ItemSummaryDto>.NewAndQuery(quantity, (object)2.5m, ComparisonType.GreaterThan)
                .AddParameter(name, (object)"a", ComparisonType.Equal).Build();
            Assert.Equal(new[] { "Quantity:2.5", "Name:a" }, dto.Rules.Select(r => r.Property + ":" + r.Value));
        }
    }
}
