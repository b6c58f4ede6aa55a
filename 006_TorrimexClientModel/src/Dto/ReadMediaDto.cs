/*
 * Media record as read back, with file name, links, description, primary flag and media type; it
 * overrides Id from ReferenceEntityTrackingBase.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto
{
    public class ReadMediaDto : ReferenceEntityTrackingBase
    {
        public override Guid Id { get; set; }
        public string FriendlyFileName { get; set; }
        public string MediaUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public string UserDescription { get; set; }
        public bool IsPrimaryImage { get; set; } = false;
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public UploadMediaType MediaType { get; set; }

        /// <summary>
        /// These four owner ids are JsonIgnore, so they are never written or read as JSON and stay
        /// null after deserialization until code sets them.
        /// </summary>
        [JsonIgnore]
        public Guid? ItemDetailDtoId { get; set; }
        [JsonIgnore]
        public Guid? PersonDetailDtoId { get; set; }
        [JsonIgnore]
        public Guid? PlaceDetailDtoId { get; set; }

        [JsonIgnore]
        public Guid? SkuDetailDtoId { get; set; }
    }
}
