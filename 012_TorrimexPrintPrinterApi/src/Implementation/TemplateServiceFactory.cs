/*
 * Chooses between the Bartender template service and the native template service when loading,
 * listing or resolving templates. Bartender is used only when the dependency service reports it
 * installed; otherwise, and whenever Bartender yields no template for a path, the native service
 * is used. Each operation calls InitialiseEngine on the service it uses, and ReleaseResources
 * releases the engines of both services.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class TemplateServiceFactory : ITemplateServiceFactory
    {
        private readonly BartenderTemplateService _bartenderTemplateService;
        private readonly TorrimexPrinterTemplateService _torrimexNativeTemplateService;
        private readonly IDependencyService _dependencyService;
        private readonly ILocalConfigService _localConfigService;

        /// <summary>
        /// Read from configuration on every access rather than stored.
        /// </summary>
        public string TemplateFolderPath => _localConfigService.TemplatesFolderPath;

        public TemplateServiceFactory(BartenderTemplateService bartenderTemplateService,
            TorrimexPrinterTemplateService torrimexNativeTemplateService, IDependencyService dependencyService, ILocalConfigService localConfigService)
        {
            _bartenderTemplateService = bartenderTemplateService;
            _torrimexNativeTemplateService = torrimexNativeTemplateService;
            _dependencyService = dependencyService;
            _localConfigService = localConfigService;
        }

        /// <summary>
        /// Returns null when neither service can load the path; an exception from the Bartender
        /// engine is not caught here, so it does not fall through to the native service.
        /// </summary>
        public TemplateWithImage LoadTemplate(string templatePath)
        {
            //Try Bartender templates first when Bartender is installed
            if (_dependencyService.IsBartenderInstalled)
            {
                var template = _bartenderTemplateService.InitialiseEngine().LoadTemplate(templatePath);
                if (template != null)
                    return template;
            }
            //Otherwise use the native template service
            var squidTemplate = _torrimexNativeTemplateService.InitialiseEngine().LoadTemplate(templatePath);
            if (squidTemplate != null)
                return squidTemplate;
            return null;
        }

        public IList<TemplateWithImage> GetAvailableTemplates(Guid? skuId, PrinterDriverType driverType)
        {
            return GetAvailableTemplates(skuId, new List<PrinterDriverType> {driverType});
        }

        public IList<TemplateWithImage> GetAvailableTemplates(Guid? skuId,
            IEnumerable<PrinterDriverType> driverTypes = null)
        {
            IList<TemplateWithImage> bartenderTemplates = _dependencyService.IsBartenderInstalled
                ? _bartenderTemplateService.InitialiseEngine().LoadTemplates(skuId)
                : new List<TemplateWithImage>();
            var squidTemplates = _torrimexNativeTemplateService.InitialiseEngine().LoadTemplates(skuId);
            // Union merges the two lists and drops entries that compare equal, keeping Bartender
            // templates ahead of native ones.
            var allTemplatesEnum = bartenderTemplates.Union(squidTemplates);
            // A null list means no filtering. With Mock in the list, every template is kept except
            // Bartender ones, unless Bartender is listed too: {Mock} drops Bartender templates
            // while {Mock, Bartender} keeps all. Without Mock, only templates whose driver type is
            // listed survive, so {Bartender} returns just the Bartender templates.
            if (driverTypes != null)
            {
                if (driverTypes.Contains(PrinterDriverType.Mock))
                {
                    if (!driverTypes.Contains(PrinterDriverType.Bartender))
                        allTemplatesEnum = allTemplatesEnum.Where(t => t.PrinterDriverType != PrinterDriverType.Bartender);
                }
                else
                {
                    allTemplatesEnum = allTemplatesEnum.Where(t => driverTypes.Contains(t.PrinterDriverType));
                }
            }

            return allTemplatesEnum.ToList();
        }

        public ITemplateService Resolve(PrintTemplateType printTemplateType)
        {
            switch (printTemplateType)
            {
                // When Bartender is not installed the caller gets null, not an exception, and must
                // check for it.
                case PrintTemplateType.Bartender:
                    if (_dependencyService.IsBartenderInstalled)
                        return _bartenderTemplateService.InitialiseEngine();
                    else
                        return null;
                case PrintTemplateType.TorrimexNative:
                    return _torrimexNativeTemplateService.InitialiseEngine();
                default:
                    throw new ArgumentOutOfRangeException(
                        $"The requested template {printTemplateType} can not be resolved.");
            }
        }

        /// <summary>
        /// Releases both engines, including the Bartender one even when Bartender is not installed.
        /// </summary>
        public void ReleaseResources()
        {
            _bartenderTemplateService.ReleaseEngine();
            _torrimexNativeTemplateService.ReleaseEngine();
        }
    }
}
