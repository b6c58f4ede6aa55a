using System;
using System.Collections.Generic;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Resolves template service implementations by print template type or printer driver type.
    /// </summary>
    public interface ITemplateServiceFactory
    {
        /// <summary>
        /// Gets the root folder used to search for templates.
        /// </summary>
        string TemplateFolderPath { get; }

        /// <summary>
        /// Resolves a template service by explicit template service type.
        /// </summary>
        /// <param name="printTemplateType">The template service type to resolve.</param>
        /// <returns>The matching template service.</returns>
        /// <exception cref="ArgumentException">Thrown when no matching service exists.</exception>
        ITemplateService Resolve(PrintTemplateType printTemplateType);

        /// <summary>
        /// Gets available templates for a single printer driver.
        /// </summary>
        /// <param name="skuId">The optional SKU identifier used to filter templates.</param>
        /// <param name="driverType">The printer driver type.</param>
        /// <returns>The available templates.</returns>
        IList<TemplateWithImage> GetAvailableTemplates(Guid? skuId, PrinterDriverType driverType);

        /// <summary>
        /// Gets available templates across one or more printer drivers.
        /// </summary>
        /// <param name="skuId">The optional SKU identifier used to filter templates.</param>
        /// <param name="driverTypes">The drivers to inspect; null or empty inspects every configured driver.</param>
        /// <returns>The combined available templates.</returns>
        IList<TemplateWithImage> GetAvailableTemplates(Guid? skuId, IEnumerable<PrinterDriverType> driverTypes = null);

        /// <summary>
        /// Loads a selected template, preferring a service that already has the file written to disk.
        /// </summary>
        /// <param name="templatePath">The root-relative template path.</param>
        /// <returns>The loaded template, or null when unavailable.</returns>
        TemplateWithImage LoadTemplate(string templatePath);

        /// <summary>
        /// Releases resources for all cached template services.
        /// </summary>
        void ReleaseResources();
    }
}
