/*
 * Extends the item detail with order state: allocated and received flags and pick and pack
 * sequence numbers. The parameterless constructor runs SetDefaults; the other two first run the
 * matching base constructor and then copy, by reflection, the readable and writable properties
 * declared on ItemSummaryDto or ItemDetailDto from the source.
 */
using System.Reflection;
using Torrimex.Client.Model.Dto.Items;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class ReadOrderItemDto : ItemDetailDto
    {
        public bool IsAllocated { get; set; }
        public bool IsReceived { get; set; }
        public int PickSequence { get; set; }
        public int PackSequence { get; set; }

        public ReadOrderItemDto()
        {
            SetDefaults();
        }

        public ReadOrderItemDto(ItemSummaryDto dto) : base(dto)
        {
            // None of these constructors set the four order fields, and a null dto returns after
            // only the base constructor has run.
            if (dto is null) return;

            var items = typeof(ItemSummaryDto).GetTypeInfo();

            foreach (var property in items.DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }
        }

        public ReadOrderItemDto(ItemDetailDto dto) : base(dto)
        {
            if (dto is null) return;

            var items = typeof(ItemDetailDto).GetTypeInfo();

            foreach (var property in items.DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }
        }
    }
}
