/*
 * Lists label template files with rendered JPEG thumbnails and reads the substrings a template
 * declares, leaving template parsing and closing to subclasses. A print engine for the configured
 * template type is created lazily by InitialiseEngine and is shared by thumbnail rendering and
 * document opening. Call InitialiseEngine before LoadTemplate or LoadTemplates: without an engine
 * no thumbnails are rendered, and native templates fall back to the mock driver. Listings scan the
 * local, per-SKU and cloud template folders from the local config and write thumbnails under the
 * matching thumbnail folders, while substring reads go through a per-path cache that the file's
 * last write time invalidates.
 */
using Torrimex.Print.PrinterApi.Constants;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Base
{
    public abstract class TemplateServiceBase : ITemplateService
    {
        /// <summary>
        /// Null until InitialiseEngine runs and again after ReleaseEngine; each use in this class
        /// tolerates null.
        /// </summary>
        protected IPrintEngine _printEngine;
        /// <summary>
        /// Maps a template path to its parsed document; GetInternalTemplateSubstrings drops an
        /// entry once the file's last write time no longer matches its DateLastModified.
        /// </summary>
        protected Dictionary<string, LabelDocumentModel> _openedLabelDocuments;
        /// <summary>
        /// Selects both the engine the factory builds and the file extension and driver mapping
        /// applied when listing templates.
        /// </summary>
        private readonly PrintTemplateType _printTemplateType;
        protected readonly ILocalConfigService _localConfigService;
        protected readonly IPrintEngineFactory _factory;

        protected abstract LabelDocumentModel LoadTemplateDocument(string templatePath);
        public abstract void CloseTemplateDocument(object document);
        public abstract void ValidateUsedSubStringInTemplate(string template, IList<SubstringPropertyModel> subStringList);

        /// <summary>
        /// Only stores dependencies; no engine exists until InitialiseEngine is called.
        /// </summary>
        public TemplateServiceBase(IPrintEngineFactory factory, PrintTemplateType templateType, ILocalConfigService localConfigService)
        {
            _printTemplateType = templateType;
            _localConfigService = localConfigService;
            _openedLabelDocuments = new Dictionary<string, LabelDocumentModel>();
            _factory = factory;
        }

        /// <summary>
        /// Creates the engine once and returns this so calls can be chained; later calls reuse the
        /// existing engine.
        /// </summary>
        public ITemplateService InitialiseEngine()
        {
            if (_printEngine == null)
            {
                _printEngine = _factory.Create(_printTemplateType);
            }
            return this;
        }

        /// <summary>
        /// Disposing and clearing the field lets a later InitialiseEngine build a fresh engine;
        /// with no engine this only resets the field.
        /// </summary>
        public void ReleaseEngine()
        {
            _printEngine?.Dispose();
            _printEngine = null;
        }

        /// <summary>
        /// Looks in the top level of the templates folder for a file whose name matches with
        /// extensions ignored, so a path ending in Shelf.btw would match Shelf.lfpt there. Returns
        /// the first match in GetFiles order, or an empty string when nothing matches.
        /// </summary>
        public string GetTemplatePathInRoot(string fullUriPath)
        {
            var file = new FileInfo(fullUriPath);

            var filesInRoot = new DirectoryInfo(_localConfigService.TemplatesFolderPath);

            var matchingFileInRoot = filesInRoot.GetFiles().FirstOrDefault(x => Path.GetFileNameWithoutExtension(x.Name) == Path.GetFileNameWithoutExtension(file.Name));

            if (matchingFileInRoot == null)
            {
                return "";
            }

            return matchingFileInRoot.FullName;
        }

        /// <summary>
        /// Returns the entry for one template file, or null when the file is missing or its
        /// extension is not the one for this service's template type.
        /// </summary>
        public TemplateWithImage LoadTemplate(string templatePath)
        {
            IList<TemplateWithImage> templates = new List<TemplateWithImage>();

            if (File.Exists(templatePath))
            {
                var labelFolderPath = _localConfigService.TemplatesFolderPath;
                var labelImagePath = _localConfigService.TemplateThumbnailsFolderPath;

                // A path inside the cloud templates folder puts its thumbnail under the cloud
                // thumbnail folder instead of the local one.
                if (templatePath.Contains(_localConfigService.CloudTemplatesFolderPath))
                {
                    labelFolderPath = _localConfigService.CloudTemplatesFolderPath;
                    labelImagePath = _localConfigService.CloudTemplateThumbnailsFolderPath;
                }

                var file = new FileInfo(templatePath);

                // Rebuilds the template's subfolder under the thumbnail folder. With templates
                // folder C:\T and template C:\T\A\x.lfpt, the directory C:\T\A loses C:\T, leaving
                // \A, which is trimmed to A, so the thumbnail goes to the thumbnail folder's A
                // subfolder as x.jpg. A template directly in the root leaves nothing, so the
                // thumbnail folder itself is used.
                var outPath = Path.Combine(labelImagePath, file.DirectoryName.Replace(labelFolderPath, "").TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                if (!Directory.Exists(outPath))
                {
                    Directory.CreateDirectory(outPath);
                }

                SetImageFile(_printEngine, file, outPath, templates);
            }

            // SetImageFile adds at most one entry here, so this is that entry or null.
            return templates.FirstOrDefault();
        }

        /// <summary>
        /// Gathers templates from the templates root, then the SKU's own subfolder, then the cloud
        /// folder, reading only the top-level files of each, and returns them ordered by
        /// TemplateName.
        /// </summary>
        public IList<TemplateWithImage> LoadTemplates(Guid? SkuId)
        {
            IList<TemplateWithImage> templates = new List<TemplateWithImage>();

            try
            {
                var templatePath = _localConfigService.TemplatesFolderPath;
                var templateImagePath = _localConfigService.TemplateThumbnailsFolderPath;

                var cloudTemplateFolderPath = _localConfigService.CloudTemplatesFolderPath;
                var cloudTemplateImagePath = _localConfigService.CloudTemplateThumbnailsFolderPath;

                // Without a usable SKU id the path is empty, which Directory.Exists reports as
                // missing, so the SKU scan below is skipped.
                var skuTemplatePath = SkuId == null || SkuId == Guid.Empty ? "" : Extensions.TemplateExtensions.GetOrCreateTemplatePath(_localConfigService.TemplatesFolderPath, SkuId.ToString());
                // SKU thumbnails live in a subfolder named after the SKU id, created here before
                // any SKU template has been found.
                var skuTemplateImagePath = Path.Combine(_localConfigService.TemplateThumbnailsFolderPath, SkuId.ToString());

                if (!Directory.Exists(skuTemplateImagePath))
                {
                    Directory.CreateDirectory(skuTemplateImagePath);
                }

                if (Directory.Exists(templatePath))
                {
                    var localFiles = new DirectoryInfo(templatePath);

                    foreach (var file in localFiles.GetFiles())
                    {
                        SetImageFile(_printEngine, file, templateImagePath, templates);
                    }
                }

                if (Directory.Exists(skuTemplatePath))
                {
                    var skuFiles = new DirectoryInfo(skuTemplatePath);

                    foreach (var file in skuFiles.GetFiles())
                    {
                        SetImageFile(_printEngine, file, skuTemplateImagePath, templates);
                    }
                }

                // The cloud thumbnail folder is created only when the cloud templates folder
                // itself exists.
                if (Directory.Exists(cloudTemplateFolderPath))
                {
                    if (!Directory.Exists(cloudTemplateImagePath))
                    {
                        Directory.CreateDirectory(cloudTemplateImagePath);
                    }

                    var cloudFiles = new DirectoryInfo(cloudTemplateFolderPath);

                    foreach (var file in cloudFiles.GetFiles())
                    {
                        SetImageFile(_printEngine, file, cloudTemplateImagePath, templates);
                    }
                }

                // Sorting comes after all three sources are merged, so root, SKU and cloud
                // templates end up interleaved by name.
                return templates.OrderBy(x => x.TemplateName).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns a template's substrings, taken from the cache while the file is unchanged; a
        /// null or empty path gives an empty list without touching the cache.
        /// </summary>
        protected List<TemplateSubString> GetInternalTemplateSubstrings(string templatePath)
        {
            if (string.IsNullOrEmpty(templatePath))
            {
                return new List<TemplateSubString>();
            }

            LabelDocumentModel document = _openedLabelDocuments.ContainsKey(templatePath) ? _openedLabelDocuments[templatePath] : null;

            if (document != null)
            {
                DateTime lastTime = File.GetLastWriteTimeUtc(templatePath);

                // The comparison is exact, so any rewrite of the file, even with identical
                // content, changes the write time and forces a reload.
                if (lastTime == document.DateLastModified)
                {
                    return document.LabelSubstrings;
                }
                else
                {
                    _openedLabelDocuments.Remove(templatePath);
                }
            }

            // Parsing is delegated to the subclass; this method does not add the result to the
            // cache itself.
            document = LoadTemplateDocument(templatePath);

            return document.LabelSubstrings;
        }

        /// <summary>
        /// Returns null and writes a debug line, instead of throwing, when there is no engine.
        /// </summary>
        public object OpenTemplateDocument(string templatePath, string printer)
        {
            if (_printEngine == null)
            {
                Debug.WriteLine("Failed to open print engine, file: " + templatePath);
                return null;
            }
            else
            {
                return _printEngine.OpenTemplateDocument(templatePath, printer);
            }
        }

        /// <summary>
        /// Builds one editable text property per distinct sanitised substring name, each with a
        /// fresh EpId, so ids differ between calls for the same template. Only the name equal to
        /// InternalJobName is typed as an internal substring; every other name becomes an extended
        /// template property.
        /// </summary>
        public virtual IList<SubstringPropertyModel> GetTemplateSubstrings(string template)
        {
            List<TemplateSubString> substrings = GetInternalTemplateSubstrings(template);

            //Filter out duplicates and strip prefix
            IList<SubstringPropertyModel> columnHeaders = substrings.DistinctBy(x => x.GetSanitisedName()).Select(x => new SubstringPropertyModel
            {
                EpId = Guid.NewGuid(),
                DataType = Torrimex.Client.Model.Enums.TemplateDataTypes.Text,
                IsSkuLevelExtendedProperty = false,
                IsReadOnly = false,
                IsRequired = false,
                IsUsed = true,// In order to disable substrings that aren't substantiated on the template
                Name = x.GetSanitisedName(),
                SubStringName = x.GetSanitisedName(),
                SubstringPropertyType = x.GetSanitisedName() == InternalSubstringProperties.InternalJobName ? SubstringPropertyTypeOptions.InternalSubString : SubstringPropertyTypeOptions.ExtendedTemplateProperty
            }).ToList();

            return columnHeaders;
        }

        /// <summary>
        /// The internal job name entry is removed before the merge, so it never reaches the
        /// combined list.
        /// </summary>
        public virtual IList<SubstringPropertyModel> CombineWithTemplateSubstrings(IList<SubstringPropertyModel> primary, string template)
        {
            //Get template substrings
            IList<SubstringPropertyModel> templateSubstrings = GetTemplateSubstrings(template);

            //Remove the internal job substring 
            templateSubstrings.RemoveBy(x => x.Name == InternalSubstringProperties.InternalJobName);

            return SubStringService.CombineSubStringLists(primary, templateSubstrings);
        }

        /// <summary>
        /// Adds a TemplateWithImage for the file when its extension belongs to the current template
        /// type, rendering the thumbnail first if needed.
        /// </summary>
        private void SetImageFile(IPrintEngine printEngine, FileInfo file, string outputPath, IList<TemplateWithImage> templateList)
        {
            // The default matches TorrimexNative; any other template type keeps it, and matching
            // files then reach the NotImplementedException below.
            string extension = "lfpt";
            switch (_printTemplateType)
            {
                case PrintTemplateType.TorrimexNative:
                    extension = "lfpt";
                    break;
                case PrintTemplateType.Bartender:
                    extension = "btw";
                    break;
            }

            // FileInfo.Extension includes the leading dot, so the check is a Contains test, e.g.
            // ".btw" contains "btw".
            if (file.Extension.Contains(extension))
            {
                // The thumbnail takes the template's name with .jpg, e.g. Label.btw becomes
                // Label.jpg in outputPath.
                string imageFile = Path.Combine(outputPath, Path.GetFileNameWithoutExtension(file.ToString()) + ".jpg");

                var lastWrite = File.GetLastWriteTimeUtc(file.FullName);

                // Renders again only when the thumbnail is missing or older than the template, so
                // unchanged templates are not redrawn on every listing.
                if (!File.Exists(imageFile) || File.GetLastWriteTimeUtc(imageFile) < lastWrite)
                {
                    // With no engine the render is skipped, but the entry is still added below,
                    // pointing at a thumbnail that may not exist.
                    printEngine?.SavePrintImageToFile(file.FullName, imageFile);
                }
                
                switch(_printTemplateType)
                {
                    case PrintTemplateType.Bartender:
                        templateList.Add(new TemplateWithImage(file.FullName, _printTemplateType, imageFile,
                            PrinterDriverType.Bartender));
                        break;
                    case PrintTemplateType.TorrimexNative:
                        // A native template is opened to read its label language, which picks the
                        // driver: Sbpl gives Sato, Zpl gives Zebra, and a template that could not
                        // be opened (null) stays Mock.
                        var template = (Printers.TorrimexPrintLabelTemplate) OpenTemplateDocument(file.FullName, null);
                        var driverType = PrinterDriverType.Mock;
                        switch (template?.TemplateType)
                        {
                            case Printers.TorrimexPrintLabelTemplateType.Sbpl:
                                driverType = PrinterDriverType.Sato;
                                break;
                            case Printers.TorrimexPrintLabelTemplateType.Zpl:
                                driverType = PrinterDriverType.Zebra;
                                break;
                            case null:
                                break;
                            default:
                                // Any other native template type throws, which ends the whole
                                // listing.
                                throw new NotImplementedException($"Unknown native label template type: {template.TemplateType}");
                        }
                        templateList.Add(new TemplateWithImage(file.FullName, _printTemplateType, imageFile, driverType));
                        break;
                    default:
                        throw new NotImplementedException($"Can't load template for: {_printTemplateType}");
                }
            }
        }
    }
}
