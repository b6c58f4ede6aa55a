/*
 * Inventory record for integration messages: place, optional sku group, type, state, timing, and
 * the users involved, given by id or by name.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class InventoryIntegrationDto
    {
        public Guid? UserId { get; set; }

        #region Properties

        public Guid InventoryId { get; set; }
        public string Name { get; set; }
        public PlaceIntegrationDto Place { get; set; }
        public Guid? SkuGroupId { get; set; }
        public string? SkuGroupName { get; set; }
        /// <summary>
        /// This attribute applies to InventoryType despite the blank line after it; both enums
        /// travel as member names.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]

        public InventoryType InventoryType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]

        public InventoryStateType InventoryState { get; set; }
        /// <summary>
        /// StartDate is required, while CompletedDate stays null until it is set.
        /// </summary>
        public DateTimeOffset StartDate { get; set; }
        /// <summary>
        /// Creator and last modifier are plain full-name strings, because this type does not
        /// inherit the base audit class.
        /// </summary>
        public string CreatedByUserFullName { get; set; }
        public DateTimeOffset? CompletedDate { get; set; }
        public string LastModifiedByUserFullName { get; set; }
        public Guid? ApprovedById { get; set; }
        public string? ApprovedByUserName { get; set; }
        public Guid? CompletedById { get; set; }
        public string? CompletedByUserName { get; set; }

        #endregion
    }
}
