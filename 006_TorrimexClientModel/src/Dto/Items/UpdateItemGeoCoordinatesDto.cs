/*
 * Request to set an item's latitude and longitude. The item is identified by ItemId or by a tag
 * number with a nullable tag type, and the request has optional move details.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    public class UpdateItemGeoCoordinatesDto
    {
        public UpdateItemGeoCoordinatesDto()
        {
            // Stamped with the UTC time at construction. Because it is nullable, a caller can
            // overwrite it or clear it before sending.
            MoveTime = DateTime.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }

        // Move related fields.
        public Guid? MovedByPersonId { get; set; }

        public Guid? ReasonId { get; set; }

        public DateTime? MoveTime { get; set; }
    }
}
