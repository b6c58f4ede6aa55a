using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Internal;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

// ReSharper disable once CheckNamespace
namespace Torrimex.Client.Model
{
    /// <summary>
    /// Printable label layout; Items holds the drawn elements and FormatProperties the names used
    /// in FormatString placeholders.
    /// </summary>
    public class LabelTemplate
    {
        public int Version { get; set; }
        /// <summary>
        /// Units and Dpi are plain strings here, so no unit conversion is applied to the sizes and
        /// offsets below.
        /// </summary>
        public string Units { get; set; }
        public string Dpi { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double Xoffset { get; set; }
        public double Yoffset { get; set; }
        public List<LabelTemplateItem> Items { get; set; }
        /// <summary>
        /// All data defined in dynamic segements {PropertyName}
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// The template format used to generate all data
        /// e.g. Batch: {ItemTag}, {ItemDescription} - {BatchCode}, {ManufactureDate}, {ExpirationDate}
        /// </summary>
        public string FormatString { get; set; }
        /// <summary>
        /// A list of all dynamic properties in the template
        /// e.g. ItemTag, ItemDescription, BatchCode, ManufactureDate, ExpirationDate
        /// </summary>
        public List<string> FormatProperties { get; set; }
        public string TemplateType { get; set; }

        public LabelTemplate()
        {

        }
    }

    /// <summary>
    /// One element on a label. Text, font, barcode and QR code settings share this type, so most
    /// members are nullable or optional and only those that fit Type are expected to be set.
    /// </summary>
    public class LabelTemplateItem
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public int? FontSize { get; set; }
        public string FontType { get; set; }
        public string FontStyle { get; set; }
        public int? Rotation { get; set; }
        /// <summary>
        /// When true, the value comes from the property named by DynamicPropertyName rather than
        /// from Text.
        /// </summary>
        public bool? DynamicField { get; set; }
        public string DynamicPropertyName { get; set; }
        public string Format { get; set; }
        public int? Multiplier { get; set; }
        public bool? Fill { get; set; }
        public string Border { get; set; }
        public string QrcodeType { get; set; }
        public int? Version { get; set; }
        public string Correction { get; set; }
        public int? CellSize { get; set; }
        public string InputMode { get; set; }
        public string RotationString { get; set; }

        public LabelTemplateItem()
        {

        }
    }
}
