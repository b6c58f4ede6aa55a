/*
 * Request to end an item search, identified by SearchId, with optional comments.
 */
using System;

namespace Torrimex.Client.Model.Dto.ItemSearch
{
    public class ItemSearchEndDto
    {
        public Guid SearchId { get; set; }
        public string Comments { get; set; }
    }
}
