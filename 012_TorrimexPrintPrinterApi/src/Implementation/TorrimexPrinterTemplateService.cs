/*
 * Provides the template service for the TorrimexNative template type on top of
 * TemplateServiceBase, using the print engine that the base class supplies. Loading a template
 * reads it through that engine and turns its FormatProperties into the substrings the template
 * exposes. The result is recorded under the template's path in the base class's collection of
 * opened documents. Validation then flags which of a caller's substrings the template uses.
 */
using Torrimex.Print.PrinterApi.Base;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.PrinterApi.Printers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class TorrimexPrinterTemplateService : TemplateServiceBase
    {
        public TorrimexPrinterTemplateService(IPrintEngineFactory factory, ILocalConfigService localConfigService) : base(factory, PrintTemplateType.TorrimexNative, localConfigService)
        {
        }

        public override void CloseTemplateDocument(object document)
        {
        }

        protected override LabelDocumentModel LoadTemplateDocument(string templatePath)
        {
            // The cast holds because the engine returns a TorrimexPrintLabelTemplate. A template
            // without FormatProperties gives null substrings rather than an empty list.
            var template = (TorrimexPrintLabelTemplate)this._printEngine.OpenTemplateDocument(templatePath);

            var templateSubStrings = template.FormatProperties?.ToTemplateSubStrings();
            var docContext = new LabelDocumentModel(templateSubStrings, templatePath, File.GetLastWriteTimeUtc(templatePath));

            _openedLabelDocuments.Add(templatePath, docContext);
            return docContext;
        }

        public override void ValidateUsedSubStringInTemplate(string template, IList<SubstringPropertyModel> subStringList)
        {
            var availableSubstrings = GetInternalTemplateSubstrings(template);
            if (availableSubstrings != null)
            {
                foreach (var templateSubstring in availableSubstrings)
                {
                    try
                    {
                        // Matches on exact SubStringName against the sanitised name. Only the
                        // first matching entry is marked, template substrings with no match are
                        // ignored, and no entry is reset to unused here.
                        var subStringNameEnum = subStringList.FirstOrDefault(x => x.SubStringName == templateSubstring.GetSanitisedName());

                        if (subStringNameEnum != null)
                        {
                            subStringNameEnum.IsUsed = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }
    }
}
