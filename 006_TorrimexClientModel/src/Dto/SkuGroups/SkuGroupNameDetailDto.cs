/*
 * Represents a SKU group name whose equality and hash depend only on Id, so two instances with the
 * same Id but different names compare equal.
 */
using System;

namespace Torrimex.Client.Model.Dto.SkuGroups
{
    public class SkuGroupNameDetailDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            var skuGroupDetailDto = obj as SkuGroupNameDetailDto;
            if (skuGroupDetailDto == null) return false;
            return Id == skuGroupDetailDto.Id;

        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
