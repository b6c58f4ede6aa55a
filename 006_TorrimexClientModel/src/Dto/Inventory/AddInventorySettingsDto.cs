/*
 * Request body for creating inventory settings, optionally bound to a place. The three enum
 * properties are read and written through TolerantStringEnumConverter; the other properties use
 * Newtonsoft's default handling.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Inventory
{
    public class AddInventorySettingsDto
    {
        /// <summary>
        /// PlaceId, InventoryFrequency and AllowedVariance are nullable, so each can be left out of
        /// the request.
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
