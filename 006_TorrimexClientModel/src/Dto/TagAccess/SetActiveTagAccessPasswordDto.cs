/*
 * Names which password of a tag access policy is to become the active one.
 */
using System;

namespace Torrimex.Client.Model.Dto.TagAccess
{
    public class SetActiveTagAccessPasswordDto
    {
        public Guid TagAccessPolicyId { get; set; }
        public Guid TagAccessPasswordId { get; set; }
    }
}
