/*
 * Per-client customisation settings: a free-form string, module on/off flags, per-property display
 * settings, column layouts per table and entity name mappings. Every collection starts empty and
 * PropertyConfiguration starts visible with an empty display name, so a newly built object has no
 * null collection.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Configuration
{
    public class CustomisationsDto
    {
        public String ClientCustomisations { get; set; }

        /// <summary>
        /// Any use of this property draws a compiler warning that points to WebCustomisations.
        /// </summary>
        [Obsolete("Use WebCustomisations instead")]
        public List<String> EnabledWebFunctions { get; set; } = new List<String>();

        public WebCustomisations WebCustomisations { get; set; } = new WebCustomisations();

        public Dictionary<String, String> EntityMappings { get; set; } = new Dictionary<String, String>();
    }

    public class WebCustomisations
    {
        public Dictionary<String, Boolean> ModuleConfigurations { get; set; } = new Dictionary<String, Boolean>();
        public Dictionary<String, PropertyConfiguration> PropertyConfigurations { get; set; } = new Dictionary<String, PropertyConfiguration>();
        public Dictionary<String, List<ColumnConfiguration>> TableConfigurations { get; set; } = new Dictionary<String, List<ColumnConfiguration>>();
    }

    public class PropertyConfiguration
    {
        public Boolean IsVisible { get; set; } = true;
        public String DisplayName { get; set; } = "";
        public int DisplayOrder { get; set; }
    }

    public class ColumnConfiguration
    {
        public String Identifier { get; set; }
        public String DisplayName { get; set; }
        public int DisplayOrder { get; set; }
    }
}
