/*
 * Group summary with audit fields. The new Id forwards to the base Id, so both names read and
 * write one value.
 */
using System;

namespace Torrimex.Client.Model.Dto.UserGroups
{
    public class UserGroupSummaryDto : EntityDtoBase
    {
        public new Guid Id { get => base.Id; set => base.Id = value; }
        public string Name { get; set; }
        public string UserGroupType { get; set; }
    }
}
