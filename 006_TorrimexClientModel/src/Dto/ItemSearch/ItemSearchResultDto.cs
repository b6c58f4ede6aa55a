/*
 * One item search result, pairing the full item detail with its tag number, a status string and an
 * optional found time.
 */
using System;
using Torrimex.Client.Model.Dto.Items;

namespace Torrimex.Client.Model.Dto.ItemSearch
{
    public class ItemSearchResultDto
    {
        public ItemDetailDto Item { get; set; }
        public string TagNumber { get; set; }
        public string Status { get; set; }
        public DateTime? FoundOn { get; set; }
    }
}
