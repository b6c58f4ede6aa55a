/*
 * Provides the table that maps import-file column names to item properties, built once on first
 * read and then cached for the rest of the process. The getter starts from the built-in defaults
 * and then tries to replace them with the mapping in FileImportPropertyMappingConfig.json, found
 * through DirectoryHelpers. A missing file, a read or parse error, or JSON without an
 * ItemFileImportMapping section all leave the defaults in place. Each FileImportConfig entry names
 * the target property and, optionally, a field of that property. It also says whether a value from
 * the file may override the value set on the print tag.
 */
using System.Collections.Generic;
using System.IO;
using Melvetor.Squid.Lite.Extensions;
using Newtonsoft.Json;

namespace Torrimex.Print.PrinterApi.Constants
{
    public static class FileImportPropertyMapping
    {
        private static Dictionary<string, FileImportConfig> _itemFileImportMapping;
        public const string CustomFormat = "(CustomFormat)";
        
        public static Dictionary<string, FileImportConfig> ItemFileImportMapping
        {
            get
            {
                // The static field is never reset, so edits to the JSON file after the first read
                // are not seen until the process restarts.
                if (_itemFileImportMapping == null)
                {
                    // The defaults are assigned before any load attempt, so every failure path
                    // below simply leaves them in place.
                    _itemFileImportMapping = _defaultItemFileImportMapping; // Fallback
                    
                    var configPath = DirectoryHelpers.GetFullyQualifiedFileName("FileImportPropertyMappingConfig.json");
                    if (File.Exists(configPath))
                    {
                        try
                        {
                            var json = File.ReadAllText(configPath);
                            var config = JsonConvert.DeserializeObject<FileImportPropertyMappingConfig>(json);
                            // A loaded mapping replaces the defaults as a whole and is not merged
                            // with them, so any key the file leaves out is absent from the result.
                            if (config?.ItemFileImportMapping != null)
                            {
                                _itemFileImportMapping = config.ItemFileImportMapping;
                            }
                        }
                        catch
                        {
                            // If loading fails, _itemFileImportMapping remains as fallback
                        }
                    }
                }
                return _itemFileImportMapping;
            }
        }

        /// <summary>
        /// Keys are the import column names. Entries with a MappedFieldName point at the Name field
        /// of a related property. For example, "DepartmentName" targets Department with field
        /// "Name", and these related-object entries, like Multiplier and UnitCost, cannot be
        /// overridden by the file.
        /// </summary>
        private static readonly Dictionary<string, FileImportConfig> _defaultItemFileImportMapping = 
            new Dictionary<string, FileImportConfig>
        {
            {"Name", new FileImportConfig { PropertyName = "Name", Overridable = true }},
            {"Description", new FileImportConfig { PropertyName = "Description", Overridable = true }},
            {"AssetNumber", new FileImportConfig { PropertyName = "AssetNumber", Overridable = true }},
            {"Quantity", new FileImportConfig { PropertyName = "Quantity", Overridable = true }},
            {"AssignedPlaceName", new FileImportConfig { PropertyName = "AssignedPlace", MappedFieldName = "Name", Overridable = false }},
            {"DepartmentName", new FileImportConfig { PropertyName = "Department", MappedFieldName = "Name", Overridable = false }},
            {"PersonGivenName", new FileImportConfig { PropertyName = "Person", MappedFieldName = "Name", Overridable = false }},
            {"ParentItemName", new FileImportConfig { PropertyName = "ParentItem", MappedFieldName = "Name" , Overridable = false} },
            {"Multiplier", new FileImportConfig { PropertyName = "Multiplier" , Overridable = false} },
            {"UnitCost", new FileImportConfig { PropertyName = "UnitCost", Overridable = false } },
        };
    }

    /// <summary>
    /// Shape of the JSON root: an object whose ItemFileImportMapping property holds the
    /// key-to-config dictionary.
    /// </summary>
    public class FileImportPropertyMappingConfig
    {
        public Dictionary<string, FileImportConfig> ItemFileImportMapping { get; set; }
    }

    /// <summary>
    /// Overridable starts as true through its initializer, so a JSON entry that omits it still
    /// deserializes as overridable.
    /// </summary>
    public class FileImportConfig
    {
        /// <summary>
        /// Name of Item Model PropertyName.
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// Mapped Field Name of primitive values
        /// </summary>
        public string MappedFieldName { get; set; }
        /// <summary>
        /// If allow file to override value setting on print tag.
        /// </summary>
        public bool Overridable { get; set; } = true;
    }
}
