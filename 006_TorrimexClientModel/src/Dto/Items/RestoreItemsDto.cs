/*
 * Carries a restore request, made up of item ids, tag numbers and comments, plus the result
 * listing items that could not be restored. Both constructors create empty lists, so the
 * collections start non-null and callers can add to them directly.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    public class RestoreItemsDto
    {
        /// <summary>
        /// A request can name items by id, by tag number, or both; neither list is checked here.
        /// </summary>
        public IList<Guid> ItemIds { get; set; }
        public IList<string> TagNumbers { get; set; }
        public string Comments { get; set; }

        public RestoreItemsDto()
        {
            TagNumbers = new List<string>();
            ItemIds = new List<Guid>();
        }
    }

    public class RestoreItemsResultDto
    {
        public IList<ItemRestoreErrorDto> ItemsNotRestored { get; set; }

        public RestoreItemsResultDto()
        {
            ItemsNotRestored = new List<ItemRestoreErrorDto>();
        }
    }
}
