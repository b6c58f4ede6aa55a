/*
 * Pairs each file import type with the label shown to users, so a selection list can display text
 * while still carrying the enum value. ToString returns that label for controls that render items
 * as text, and GetFileImportTypesForSelect builds the choices.
 */
using Torrimex.Print.PrinterApi.Implementation;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Print.Wpf.ViewModels
{
    public class FileImportTypeModel
    {
        public FileImportType FileImportType { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Returns the label, so a control that calls ToString on an item shows DisplayName rather
        /// than the type name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Builds a new three-entry list on every call, in the order the choices appear to the
        /// user.
        /// </summary>
        public static List<FileImportTypeModel> GetFileImportTypesForSelect()
        {
            return new List<FileImportTypeModel>()
            {
                new FileImportTypeModel()
                {
                    FileImportType = FileImportType.BarcodeValue,
                    DisplayName = "Direct from file"
                },
                new FileImportTypeModel()
                {
                    FileImportType = FileImportType.SkuId,
                    DisplayName = "SKU tags from file"
                },
                new FileImportTypeModel()
                {
                    FileImportType = FileImportType.CreateSkuItems,
                    DisplayName = "Create SKU Items from file"
                }
            };
        }
    }
}
