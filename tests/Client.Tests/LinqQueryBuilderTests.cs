/*
 * Checks that CustomSort orders rows by the column that the lookup dictionary maps the requested
 * name to, and only then takes the requested page.
 */
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Helpers;
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// The advanced-search sort and paging built from the requested sort orders.
    /// </summary>
    public class LinqQueryBuilderTests
    {
        public class Row
        {
            public string Name { get; set; }
        }

        [Fact]
        public void CustomSortOrdersByTheLookedUpColumnBeforeItTakesThePage()
        {
            var rows = new[] { "b", "a", "d", "c" }.Select(n => new Row { Name = n }).AsQueryable();
            // Worked case: descending order gives d, c, b, a, and page 1 of two records is d, c.
            // So page numbers start at 1, and paging comes after sorting.
            var sorting = new SortingPagingDto { PageNumber = 1, NumberRecords = 2 };
            sorting.SortOrders.Add(new SortOrderDto { ColumnName = "Name", ColumnOrder = SortOrderDto.SortOrder.Desc });

            var page = rows.CustomSort(sorting, new Dictionary<string, string> { { "Name", "Name" } });

            Assert.Equal(new[] { "d", "c" }, page.Select(r => r.Name));
        }
    }
}
