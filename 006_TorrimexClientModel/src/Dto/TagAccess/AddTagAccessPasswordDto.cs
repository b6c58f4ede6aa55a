/*
 * Password write request that also names the tag access policy it belongs to.
 */
using System;

namespace Torrimex.Client.Model.Dto.TagAccess
{
    public class AddTagAccessPasswordDto : WriteTagAccessPasswordBaseDto
    {
        public Guid TagAccessPolicyId { get; set; }
    }
}
