/*
 * Item summary search that starts at the first record, asks for 100 records per page and begins
 * with an empty, non-null parameter list.
 */
using Torrimex.Client.Model.Dto.Items;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Search
{
    public class ItemSearch : PropertySearchBase<ItemSummaryDto>
    {
        public ItemSearch()
        {
            Skip = 0;
            Take = 100;
            SearchParameters = new List<Dto.SearchParameterDto>();
        }
    }
}
