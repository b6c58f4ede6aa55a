using System;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    /// This class is an analogue for java-like enumeration types and used only, when we must sure, that target component will supply us with this kind of value.
    /// </summary>
    public sealed class TorrimexMenuOption      
    {
        /// <summary>
        /// Display text shown for the option. ToString returns it unchanged.
        /// </summary>
        private readonly string _name;
        /// <summary>
        /// Numeric code for the option. Printing actions use 1 to 9 and settings screens use 101 to
        /// 106. Nothing here checks that codes are unique, so a new option must not reuse a code.
        /// </summary>
        private readonly int _value;

        /// <summary>
        /// <para>Print SKU Tag Option</para>
        /// </summary>
        public static readonly TorrimexMenuOption PrintCategoryTags = new TorrimexMenuOption(1, "SKU Printing");
        /// <summary>
        /// <para>Print Order Tag Option</para>
        /// </summary>
        public static readonly TorrimexMenuOption PrintOrderTags = new TorrimexMenuOption(2, "Order Printing");
        /// <summary>
        /// <para>Print Item Tag Option</para>
        /// </summary>
        public static readonly TorrimexMenuOption PrintItemTags = new TorrimexMenuOption(3, "Asset Tag Printing");
        /// <summary>
        /// <para>Print and create SKU Tag option</para>
        /// </summary>
        public static readonly TorrimexMenuOption PrintAndCreateCategoryItems = new TorrimexMenuOption(4, "SKU Printing and Creating");
        /// <summary>
        /// <para>Print and create Order Tag Option</para>
        /// </summary>
        public static readonly TorrimexMenuOption PrintAndCreateOrderItems = new TorrimexMenuOption(5, "Order Printing and Creating");
        /// <summary>
        /// <para>Export Order Tag Option</para>
        /// </summary>
        public static readonly TorrimexMenuOption ExportOrderTags = new TorrimexMenuOption(6, "Export Order Tags");
        /// <summary>
        /// <para>Fast Printing of SKUs</para>
        /// </summary>
        public static readonly TorrimexMenuOption FastTagCategoryItems = new TorrimexMenuOption(7, "Fast Printing");
        /// <summary>
        /// <para>Print From file category</para>
        /// </summary>
        public static readonly TorrimexMenuOption PrintFromFile = new TorrimexMenuOption(8, "Print From File ");
        /// <summary>
        /// <para>Fast printing of SKUs that also creates the items</para>
        /// </summary>
        public static readonly TorrimexMenuOption FastTagAndCreateCategoryItems = new TorrimexMenuOption(9, "Fast Print & Create");
        /// <summary>
        /// <para>Controls the CSV Mapper for Import settings</para>
        /// </summary>
        public static readonly TorrimexMenuOption CsvImportMapperSetting = new TorrimexMenuOption(101, "CSV Import Mapping");
        /// <summary>
        /// <para>Controls the CSV Mapper for Export settings</para>
        /// </summary>
        public static readonly TorrimexMenuOption CsvExportMapperSetting = new TorrimexMenuOption(102, "CSV Export Mapping");
        /// <summary>
        /// <para>Controls the File Import settings</para>
        /// </summary>
        public static readonly TorrimexMenuOption ImportTemplateSetting = new TorrimexMenuOption(103, "File Import Settings");
        /// <summary>
        /// <para>Controls the Printer settings</para>
        /// </summary>
        public static readonly TorrimexMenuOption PrinterSetting = new TorrimexMenuOption(104, "Printer Settings");
        /// <summary>
        /// <para>Controls the Template Property Mapping settings</para>
        /// </summary>
        public static readonly TorrimexMenuOption PrintTemplateSetting = new TorrimexMenuOption(105, "Template Property Mapping");
        /// <summary>
        /// <para>Controls the Label Replication settings</para>
        /// </summary>
        public static readonly TorrimexMenuOption LabelReplicationSetting = new TorrimexMenuOption(106, "Label Replication Settings");
        /// <summary>
        /// Private so the static fields above are the only instances. Equals is not overridden, so
        /// options compare by reference, which works only because each option exists exactly once.
        /// </summary>
        private TorrimexMenuOption(int value, String name)
        {
            _name = name;
            _value = value;
        }

        /// <summary>
        /// Returns the display text rather than the type name, so the option can be bound straight
        /// to a menu or list control.
        /// </summary>
        public override string ToString()
        {
            return _name;
        }
        /// <summary>
        /// The code is exposed only through this method and cannot change after construction.
        /// </summary>
        public int GetValue()
        {
            return _value;
        }
    }
}
