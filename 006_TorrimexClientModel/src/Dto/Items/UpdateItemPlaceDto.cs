/*
 * Request to move an item to NewPlaceId. The external variant adds a reference id and a
 * non-nullable move time.
 */
using System;

namespace Torrimex.Client.Model.Dto.Items
{
    public class UpdateItemPlaceDto
    {
        public Guid Id { get; set; }
        public Guid NewPlaceId { get; set; }

        public Guid? TagId { get; set; }
        public string TagNumber { get; set; }
        public Guid? ReasonId { get; set; }
        public string Comments { get; set; }

        /// <summary>
        /// Fills in only Id, leaving NewPlaceId as Guid.Empty until it is set. A null summary
        /// throws NullReferenceException.
        /// </summary>
        public static UpdateItemPlaceDto FromItemDetail(ItemSummaryDto summary) => new UpdateItemPlaceDto { Id = summary.Id };
    }

    public class UpdateItemPlaceExternalDto : UpdateItemPlaceDto
    {
        public string ReferenceId { get; set; }
        public DateTime MovedOn { get; set; }
    }
}
