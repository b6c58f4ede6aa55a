using System;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    /// <summary>
    /// Each entry names an item through Id, ItemId or TagNumber. All three are nullable, and none
    /// of them is set by default.
    /// </summary>
    public class DeleteServiceRecordItemDto
    {
        /// <summary>
        /// Id here is optional, values that can be passed are ItemId (RepairedItemId) or TagNumber
        /// </summary>
        public Guid? Id { get; set; }
        /// <summary>
        /// ItemId here is optional, values that can be passed are RepairedItemId (Id) or TagNumber
        /// </summary>
        public Guid? ItemId { get; set; }
        /// <summary>
        /// TagNumber, values that can be passed are RepairedItem TagNumber, or bar codes of such items.
        /// </summary>
        public string TagNumber { get; set; }
    }
}
