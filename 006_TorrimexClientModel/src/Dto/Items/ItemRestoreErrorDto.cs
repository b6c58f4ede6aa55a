/*
 * One restore error for an item, identified by ItemId or TagNumber. Both enums go through
 * TolerantStringEnumConverter, and ItemState is nullable.
 */
using Torrimex.Client.Model.Conversion;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Items
{
    public class ItemRestoreErrorDto
    {
        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ItemRestoreError ItemRestoreError { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ItemStateType? ItemState { get; set; }
    }
}
