/*
 * Helpers for template folders and for the shared list of substring properties that a print job
 * fills in. The setters differ in how they find entries and when they overwrite: SetJobName and
 * SetSubstringValue find entries by Name, while SetTagNumber finds them by the space-free
 * SubStringName. Only SetJobName overwrites an existing value with null or empty text. Each entry
 * they create gets a fresh random EpId.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Model;
using Seagull.BarTender.Print;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class TemplateExtensions
    {
        /// <summary>
        /// Returns templateRoot combined with skuId, creating that folder and any missing parent
        /// folders first. If skuId is an absolute path, Path.Combine drops the root.
        /// </summary>
        public static string GetOrCreateTemplatePath(string templateRoot, string skuId)
        {
            var templatePath = Path.Combine(templateRoot, skuId);
            if (!Directory.Exists(templatePath))
            {
                Directory.CreateDirectory(templatePath);
            }
            return templatePath;
        }

        /// <summary>
        /// Copies only each substring's Name from the BarTender collection, in enumeration order;
        /// values are not carried over.
        /// </summary>
        public static List<TemplateSubString> ToTemplateSubStrings(this SubStrings subStrings)
        {
            var templateSubStrings = new List<TemplateSubString>();
            subStrings.ToList().ForEach(s => templateSubStrings.Add(new TemplateSubString { Name = s.Name }));
            return templateSubStrings;
        }

        /// <summary>
        /// Does the same conversion from plain names; a null entry becomes a TemplateSubString with
        /// a null Name.
        /// </summary>
        public static List<TemplateSubString> ToTemplateSubStrings(this List<string> subStrings)
        {
            var templateSubStrings = new List<TemplateSubString>();
            subStrings.ToList().ForEach(s => templateSubStrings.Add(new TemplateSubString { Name = s }));
            return templateSubStrings;
        }

        public static void SetJobName(this IList<SubstringPropertyModel> printProperties, string jobNo)
        {
            // Looks up by Name, and replaces the value even when jobNo is null or empty, unlike
            // the other setters.
            var substringValue = printProperties.FirstOrDefault(p => p.Name == "InternalJobName");
            if (substringValue != null)
            {
                // Replace job number.
                substringValue.Value = jobNo;
            }
            else
            {
                printProperties.Add(new SubstringPropertyModel
                {
                    EpId = System.Guid.NewGuid(),
                    DataType = TemplateDataTypes.Text,
                    IsRequired = false,
                    IsUsed = false,
                    Name = "InternalJobName",
                    SubStringName = "InternalJobName",
                    Value = jobNo,
                    SubstringPropertyType = SubstringPropertyTypeOptions.Internal

                });
            }
        }

        public static void SetTagNumber(this IList<SubstringPropertyModel> printProperties, string tagNo, string tagIdentifier = "Tag Number")
        {
            // The default identifier "Tag Number" is matched as "TagNumber" against SubStringName,
            // while a new entry keeps the spaced form as its Name.
            var subStringName = tagIdentifier.AsSubstringName();
            var substringValue = printProperties.FirstOrDefault(p => p.SubStringName == subStringName);
            if (substringValue == null)
            {
                // A missing entry is added even when tagNo is empty.
                printProperties.Add(new SubstringPropertyModel
                            {
                                EpId = System.Guid.NewGuid(),
                                DataType = TemplateDataTypes.Text,
                                IsRequired = false,
                                IsUsed = false,
                                Name = tagIdentifier,
                                SubStringName = subStringName,
                                Value = tagNo,
                                SubstringPropertyType = SubstringPropertyTypeOptions.Internal
                            });
            }
            else
            {
                // Replace tag number.
                if (!string.IsNullOrEmpty(tagNo))
                {
                    // An existing tag is replaced only by non-empty text, so passing null keeps
                    // the current number.
                    substringValue.Value = tagNo;
                }
            }
        }

        public static void SetSubstringValue(this IList<SubstringPropertyModel> printProperties,
                                             string value,
                                             string identifier,
                                             SubstringPropertyTypeOptions substringPropertyTypeOptions = SubstringPropertyTypeOptions.Internal,
                                             TemplateDataTypes dataType = TemplateDataTypes.Text)
        {
            // Matching is by Name, not by SubStringName, so "Tag Number" will not find an entry
            // whose Name is "TagNumber".
            var substringValue = printProperties.FirstOrDefault(p => p.Name == identifier);
            if (substringValue != null)
            {
                // A null or empty value leaves an existing entry unchanged, but it is stored as
                // given when a new entry is created.
                if (!string.IsNullOrEmpty(value))
                {
                    // Replace value.
                    substringValue.Value = value;
                }
            }
            else
            {
                // The new entry's SubStringName strips spaces from the identifier, the same way
                // AsSubstringName does.
                printProperties.Add(new SubstringPropertyModel
                {
                    EpId = System.Guid.NewGuid(),
                    DataType = dataType,
                    IsRequired = false,
                    IsUsed = false,
                    Name = identifier,
                    SubStringName = identifier.Replace(" ", ""),
                    Value = value,
                    SubstringPropertyType = substringPropertyTypeOptions
                });
            }
        }

        public static string GetSubstringValue(this IList<SubstringPropertyModel> printProperties, string identifier)
        {
            // Returns the value of the first entry whose Name matches, or null when there is none.
            var model = printProperties.FirstOrDefault(p => p.Name == identifier);
            return model?.Value;
        }
    }
}
