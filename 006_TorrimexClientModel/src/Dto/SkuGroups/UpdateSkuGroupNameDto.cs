/*
 * Carries the Id of an existing SKU group name and its new name; the two-argument constructor sets
 * both.
 */
using System;

namespace Torrimex.Client.Model.Dto.SkuGroups
{
    public class UpdateSkuGroupNameDto
    {
        public UpdateSkuGroupNameDto(){}

        public UpdateSkuGroupNameDto(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
