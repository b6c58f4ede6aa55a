/*
 * Request body for changing an existing report preference: the same fields as the add request,
 * plus the Id that picks the record.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ReportPreferences
{
    public class UpdateReportPreferenceDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ReportType ReportType { get; set; }

        public string Metadata { get; set; }

        public bool IsGlobal { get; set; }

        public IList<Guid> ReportUsers { get; set; }

        /// <summary>
        /// ReportUsers starts empty, so an update that adds no ids carries an empty list rather
        /// than null.
        /// </summary>
        public UpdateReportPreferenceDto()
        {
            ReportUsers = new List<Guid>();
        }
    }
}
