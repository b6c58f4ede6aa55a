using System;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using Torrimex.Client.Model.Conversion;

namespace Torrimex.Client.Model.Dto.Configuration
{
    /// <summary>
    /// Server settings sent to the client; enum fields use a tolerant converter so unknown or
    /// renamed string values do not stop the whole object from deserialising.
    /// </summary>
    public class ConfigurationDto
    {
        public string PartitionId { get; set; }
        public string NotificationHostEndpoint { get; set; }
        public string NotificationHostKeyName { get; set; }
        public string NotificationHostKeyValue { get; set; }

        /// <summary>
        /// Duration of the token in ***minutes***
        /// </summary>
        public int TokenExpiryDuration { get; set; }
        /// <summary>
        /// Duration of the refresh token in ***days***
        /// </summary>
        public int RefreshTokenExpiryDuration { get; set; }
        public bool EnableOrderFromPlaceConstraint { get; set; }
        public bool IncludeOrderFromPlaceChildren { get; set; }
        /// <summary>
        /// Enums are read and written as strings, so renaming a member changes what the server must
        /// send.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderReceiptConstraintType OrderReceiptConstraint { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderFromPlaceActionType OrderFromPlaceAction { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderQtyActionType OrderQtyConstraintAction { get; set; }
        public bool EnableCustomPropertyConstraint { get; set; }
        /// <summary>
        /// Whether or not to automatically process an order into a receipt when the order is created (true) or the orders sits as an order until manual receipt (false)
        /// </summary>
        public bool AutoReceiptOrder { get; set; }
        /// <summary>
        /// The number of items a receipt must contain in order to trigger the background hangfire process.
        /// </summary>
        public int OrderBackgroundItemThreshold { get; set; }
        public string TenantId { get; set; }
        /// <summary>
        /// Used when creating master table data in the db via api commands. 
        /// </summary>
        public bool AutoCreateReferenceData { get; set; }
        /// <summary>
        /// Enum that represents whether sales should be recognised immediately when an order is created, or when the order is fully complete.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SalesRecognitionMode? SalesRecognitionMode { get; set; }
    }
}
