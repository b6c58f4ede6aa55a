/*
 * Holds lowercase label template routes in a non-static class; instead of methods, routes needing
 * values carry composite-format placeholders such as {0} that the caller fills, for example with
 * string.Format.
 */
namespace Torrimex.Client.Model.RelativeUri
{
    public class LabelTemplateUri
    {
        public static string ServiceName => "api/rfidlabelprinting";
        public static string CreateLabelTemplate => "createlabeltemplate";
        public static string UpdateLabelTemplate => "updatelabeltemplate";
        public static string DeleteLabelTemplate => "deletelabeltemplate/{0}";
        public static string GetLabelTemplates => "getfilteredlabeltemplates";
        public static string GetLabelTemplateCatalogue => "getlabeltemplatecatalogue?hash={0}";
        /// <summary>
        /// Takes five format arguments in order: the path segment, then client, sas, expiry and
        /// friendlyName; string.Format inserts them without URL escaping.
        /// </summary>
        public static string GetLabelTemplate => "getlabeltemplate/{0}?client={1}&sas={2}&expiry={3}&friendlyName={4}";
        public static string UploadLabelTemplate => "uploadlabeltemplate";
    }
}
