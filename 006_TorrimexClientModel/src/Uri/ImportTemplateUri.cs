/*
 * Route segments for file import templates, with Guid-suffixed routes for fetching or deleting one
 * template.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class ImportTemplateUri
    {
        /// <summary>
        /// The verbatim @ prefix changes nothing, since the string holds no escapes.
        /// </summary>
        public static string ServiceName => @"Api/FileImportTemplates";
        public static string GetfilteredFileImportTemplates => "GetfilteredFileImportTemplates";
        public static string CreateFileImportTemplate => "CreateFileImportTemplate";
        public static string UpdateFileImportTemplate => "UpdateFileImportTemplate";
        public static string GetFileImportTemplate(Guid id) => $"GetFileImportTemplate/{id}";
        public static string DeleteFileImportTemplate(Guid id) => $"DeleteFileImportTemplate/{id}";
    }
}
