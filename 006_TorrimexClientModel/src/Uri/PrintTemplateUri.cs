/*
 * Route segments for print templates: fixed names for listing, creating and updating, and
 * Guid-suffixed routes for fetching or deleting one template.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class PrintTemplateUri
    {
        #region Fields

        public static string ServiceName => "Api/PrintTemplates";

        /// <summary>
        /// The list segment is GetFilteredPrintTemplates, not the property name.
        /// </summary>
        public static string GetPrintTemplates => "GetFilteredPrintTemplates";

        public static string CreatePrintTemplate => "CreatePrintTemplate";

        public static string UpdatePrintTemplate => "UpdatePrintTemplate";

        public static string GetPrintTemplate(Guid id) => $"GetPrintTemplate/{id}";

        public static string DeletePrintTemplate(Guid id) => $"DeletePrintTemplate/{id}";

        #endregion
    }
}
