/*
 * Request body for creating a report preference, with the report type held as an enum handled by
 * TolerantStringEnumConverter and the chosen users given as a list of Guids.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ReportPreferences
{
    public class AddReportPreferenceDto
    {
        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ReportType ReportType { get; set; }

        public string Metadata { get; set; }

        public bool IsGlobal { get; set; }

        public IList<Guid> ReportUsers { get; set; }

        /// <summary>
        /// Starts ReportUsers as an empty list so callers can add ids without a null check.
        /// </summary>
        public AddReportPreferenceDto()
        {
            ReportUsers = new List<Guid>();
        }
    }
}
