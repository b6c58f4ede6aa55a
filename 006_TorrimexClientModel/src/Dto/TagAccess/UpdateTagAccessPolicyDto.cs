/*
 * Update request that changes only the two memory lock flags of the policy with the given Id.
 */
using System;

namespace Torrimex.Client.Model.Dto.TagAccess
{
    public class UpdateTagAccessPolicyDto
    {
        public Guid Id { get; set; }

        public bool LockEpcMemory { get; set; }

        public bool LockUserMemory { get; set; }
    }
}
