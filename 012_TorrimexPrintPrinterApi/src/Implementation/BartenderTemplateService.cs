/*
 * Bartender-specific template service: opens template documents through the shared print engine,
 * records each one's substring names and file write time in the base class's document list keyed
 * by path, and marks which caller-supplied substrings a template actually uses.
 */
using Torrimex.Print.PrinterApi.Base;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Seagull.BarTender.Print;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class BartenderTemplateService : TemplateServiceBase
    {

        public BartenderTemplateService(IPrintEngineFactory factory, ILocalConfigService localConfigService) : base(factory, PrintTemplateType.Bartender, localConfigService)
        {
        }

        /// <summary>
        /// Only LabelFormatDocument instances are passed to the engine; any other object is
        /// ignored.
        /// </summary>
        public override void CloseTemplateDocument(object document)
        {
            if (document is LabelFormatDocument labelFormatDocument)
            {
                _printEngine?.CloseTemplateDocument(labelFormatDocument);
            }
        }

        /// <summary>
        /// Returns null when there is no engine or it could not open the file; on success the model
        /// is registered under the template path before being returned.
        /// </summary>
        protected override LabelDocumentModel LoadTemplateDocument(string templatePath)
        {
            var document = _printEngine?.OpenTemplateDocument(templatePath);
            if (document != null)
            {
                var labelFormatDocument = (LabelFormatDocument)document;
                var substringNames = labelFormatDocument.SubStrings.ToTemplateSubStrings();
                var lastWriteTimeUtc = File.GetLastWriteTimeUtc(templatePath);
                var labelDocumentModel = new LabelDocumentModel(substringNames, templatePath, lastWriteTimeUtc);
                _openedLabelDocuments.Add(templatePath, labelDocumentModel);
                return labelDocumentModel;
            }
            return null; 
        }

        /// <summary>
        /// Each substring's IsUsed becomes true only when the template has a substring with exactly
        /// that name, compared case-sensitively; when no template substrings are found the flags
        /// are left unchanged.
        /// </summary>
        public override void ValidateUsedSubStringInTemplate(string template, IList<SubstringPropertyModel> subStringList)
        {
            var templateSubStrings = GetInternalTemplateSubstrings(template);
            if (templateSubStrings != null)
            {
                foreach (var substring in subStringList)
                {
                    try
                    {
                        substring.IsUsed = templateSubStrings.Any(x => x.Name == substring.SubStringName);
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
