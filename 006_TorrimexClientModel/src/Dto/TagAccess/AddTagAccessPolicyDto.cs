/*
 * Request to create a tag access policy with a scope, lock flags, an optional SKU and its initial
 * passwords.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.TagAccess
{
    public class AddTagAccessPolicyDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagAccessPolicyScope TagAccessPolicyScope { get; set; }

        /// <summary>
        /// Starts as an empty list, so a policy can be sent without passwords.
        /// </summary>
        public List<WriteTagAccessPasswordBaseDto> AccessPasswords { get; set; } = new List<WriteTagAccessPasswordBaseDto>();

        public bool LockEpcMemory { get; set; }

        public bool LockUserMemory { get; set; }

        public Guid? SkuId { get; set; }
    }
}
