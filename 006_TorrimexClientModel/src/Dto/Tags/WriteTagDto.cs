/*
 * Tag write request that stores the tag number in upper case and defaults the tag type to
 * PassiveRfid.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Tags
{
    public class WriteTagDto : ReferenceEntityTrackingBase
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }
        private string _tagNumber;
        public string TagNumber
        {
            get => _tagNumber;
            // ToUpper uses the current culture; a null value stays null.
            set => _tagNumber = value?.ToUpper();
        }
        public WriteTagDto()
        {
            TagType = Enums.TagType.PassiveRfid;
        }
    }
}
