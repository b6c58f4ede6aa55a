/*
 * Metadata sent with a media upload: the owning record's id, primary flag, description, media type
 * and a hyperlink address. IsPrimaryImage defaults to false.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto
{
    public class UploadMediaDto
    {
        public Guid OwnerId { get; set; }
        public bool IsPrimaryImage { get; set; } = false;
        public string UserDescription { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public UploadMediaType MediaType { get; set; }
        public string HyperLinkAddress { get; set; }
    }
}
