/*
 * List-level view of a report preference on EntityDtoBase, with its report type as plain text and
 * its owner given by id and full name.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ReportPreferences
{
    public class ReportPreferenceSummaryDto : EntityDtoBase
    {
        public string Name { get; set; }

        public string ReportType { get; set; }

        public bool IsGlobal { get; set; }

        public Guid OwnerId { get; set; }

        public string OwnerFullName { get; set; }

        /// <summary>
        /// Not initialised here, so it stays null unless it is set or filled by deserialization.
        /// </summary>
        public IList<Guid> ReportUserIds { get; set; }
    }
}
