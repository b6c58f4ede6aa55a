using System;

using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.ItemSearch
{
    public class ItemSearchSummaryDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// These dates are DateTimeOffset, but DateTime in ItemSearchDetailDto, so converting
        /// between the two must deal with the offset.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        /// <summary>
        /// State is a plain string here, unlike the enum on ItemSearchDetailDto.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// id of a related Task, if applicable.
        /// </summary>
        public Guid? TaskId { get; set; }

        /// <summary>
        /// Name of a related Task, if applicable.
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// The Username of User who completed the Item Search.
        /// </summary>
        public string CompletedBy { get; set; }

        /// <summary>
        /// Count of all items expected in this Item Search.
        /// </summary>
        public int TotalItems { get; set; }

        /// <summary>
        /// Count of all items found in this Item Search.
        /// </summary>
        public int TotalFound { get; set; }
    }
}
