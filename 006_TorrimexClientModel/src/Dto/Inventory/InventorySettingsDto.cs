/*
 * Inventory settings as read back. The shape matches the add request plus the record's Id, and the
 * three enum fields use TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Inventory
{
    public class InventorySettingsDto
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Null when the settings carry no place. OverrideGlobalSettings is a separate flag, and
        /// nothing here ties it to whether a place is set.
        /// </summary>
        public Guid? PlaceId { get; set; }
        public bool OverrideGlobalSettings { get; set; }
        public bool EnforceInventoryValidation { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public InventoryValidationType ValidationType { get; set; }
        public long? InventoryFrequency { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public InventoryValidationSource ValidationSource { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public InventoryApprovalType ApprovalType { get; set; }
        public double? AllowedVariance { get; set; }
    }
}
