/*
 * Holds user and printing preferences: login details, whether cloud templates are used for SKUs
 * and orders (both on by default), and default printer and template choices. It also holds the
 * printer place, serialized item creation, item queries, menu options, property visibility and a
 * cloud template hash.
 */
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging;
using System;
using System.Collections.Generic;
using Torrimex.Print.PrinterApi.Enums;

namespace Torrimex.Print.PrinterApi.Model
{
    public class TorrimexSetting
    {
        public bool RememberMe { get; set; }

        public bool UseSkuCloudTemplates { get; set; } = true;

        public bool UseOrderCloudTemplates { get; set; } = true;

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool UseDefaultPrinterAndTemplate { get; set; }

        public string SelectedPrinter { get; set; }

        public string SelectedTemplate { get; set; }

        public Guid PrinterPlaceId { get; set; }

        public bool CreateSerializedItems { get; set; }

        public List<QueryDefinition> ItemQueryDefinition { get; set; } = new List<QueryDefinition>();

        /// <summary>
        /// Unlike ItemQueryDefinition, this starts null until assigned.
        /// </summary>
        public List<PrintMenuOption> PrintMenuList { get; set; }

        public PrintPropertiesVisibility PropertiesVisibility { get; set; }
        
        public string CloudTemplateHash { get; set; }
    }
}
