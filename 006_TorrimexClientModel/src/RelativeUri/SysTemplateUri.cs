/*
 * Route strings for system template calls: one list segment, a lookup by Guid, and three lookups
 * keyed by a template name.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class SysTemplateUri
    {
        public static string ServiceName { get { return "Api/SysTemplate"; } }

        public static string GetSysTemplates { get { return "GetFilteredSysTemplates"; } }

        public static string GetSysTemplate(Guid id)
        {
            return $"GetSysTemplate/{id}";
        }
        /// <summary>
        /// The name is concatenated as given, and a null name yields "getdevicetemplate/" with
        /// nothing after the slash; the two methods below follow the same rule.
        /// </summary>
        public static string GetDeviceTemplate(string name)
        {
            return "getdevicetemplate/" + name;
        }
        public static string GetPortalRuleTemplate(string name)
        {
            return "getportalruletemplate/" + name;
        }

        public static string GetAgentTemplate(string name)
        {
            return "getagenttemplate/" + name;
        }

    }
}
