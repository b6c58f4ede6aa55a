/*
 * Request to save an item search. The result type adds an ItemsCount to the same fields.
 */
using System;

namespace Torrimex.Client.Model.Dto.ItemSearch
{
    public class AddItemSearchDto
    {
        public string Name { get; set; }
        public string Template { get; set; }
        public string Query { get; set; }
        public Guid? OrganisationId { get; set; }
        public Guid? UserId { get; set; }
    }

    public class AddItemSearchResultDto : AddItemSearchDto
    {
        public int ItemsCount { get; set; }
    }
}
