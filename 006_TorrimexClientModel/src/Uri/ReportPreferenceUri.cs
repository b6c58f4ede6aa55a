/*
 * Route segments for report preferences, with fixed list, create and update names and Guid routes
 * for reading or deleting a single preference.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class ReportPreferenceUri
    {
        #region Fields

        /// <summary>
        /// The @ prefix has no effect here.
        /// </summary>
        public static string ServiceName => @"Api/ReportPreferences";

        public static string GetReportPreferences => "GetFilteredReportPreferences";
        public static string CreateReportPreference => "CreateReportPreference";
        public static string UpdateReportPreference => "UpdateReportPreference";

        public static string GetReportPreference(Guid id) => $"GetReportPreference/{id}";
        public static string DeleteReportPreference(Guid id) => $"DeleteReportPreference/{id}";

        #endregion
    }
}
