/*
 * Request and result for consuming items identified by id, tag number or both, plus comments; the
 * result lists failures, each with an error code and optionally the item's state.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Items
{
    public class ConsumeItemsDto
    {
        public IList<Guid> ItemIds { get; set; } 
        public IList<string> TagNumbers { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// Both identifier lists start empty rather than null, so a caller may fill only one of
        /// them.
        /// </summary>
        public ConsumeItemsDto()
        {
            TagNumbers = new List<string>();
            ItemIds = new List<Guid>();
        }
    }

    public class ConsumeItemsResultDto
    {
        public IList<ItemConsumeErrorDto> ItemsNotConsumed { get; set; }

        public ConsumeItemsResultDto()
        {
            ItemsNotConsumed = new List<ItemConsumeErrorDto>();
        }
    }

    public class ItemConsumeErrorDto
    {
        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }

        /// <summary>
        /// The error code is read and written through TolerantStringEnumConverter instead of the
        /// default enum handling.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public ItemConsumeError ItemConsumeError { get; set; }

        /// <summary>
        /// Nullable, so it can be left out. It uses the Navigator.SharedKernel enum, not
        /// Torrimex.Client.Model.Enums.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public Navigator.SharedKernel.Enums.ItemStateType? ItemState { get; set; }
    }
}
