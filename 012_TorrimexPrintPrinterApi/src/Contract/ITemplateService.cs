using System;
using System.Collections.Generic;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Loads label templates, template-specific substrings, preview images, and native print sessions.
    /// </summary>
    public interface ITemplateService
    {
        /// <summary>
        /// Converts a server-provided full URI path into a root-relative template path.
        /// </summary>
        /// <param name="fullUriPath">The full URI path to convert.</param>
        /// <returns>The root-relative template path.</returns>
        string GetTemplatePathInRoot(string fullUriPath);

        /// <summary>
        /// Loads templates, optionally filtered to those supporting a specific SKU.
        /// </summary>
        /// <param name="SkuId">The optional SKU identifier used to filter templates.</param>
        /// <returns>The available templates.</returns>
        IList<TemplateWithImage> LoadTemplates(Guid? SkuId);

        /// <summary>
        /// Loads one template by path.
        /// </summary>
        /// <param name="templatePath">The root-relative template path.</param>
        /// <returns>The loaded template, or null when unavailable.</returns>
        TemplateWithImage LoadTemplate(string templatePath);

        /// <summary>
        /// Gets the substring variables referenced by a template.
        /// </summary>
        /// <param name="template">The template to inspect.</param>
        /// <returns>The template substrings.</returns>
        IList<SubstringPropertyModel> GetTemplateSubstrings(string template);

        /// <summary>
        /// Combines a primary substring list with substrings required by the supplied template.
        /// </summary>
        /// <param name="primary">The primary substring list.</param>
        /// <param name="template">The template to inspect.</param>
        /// <returns>The combined substring list.</returns>
        IList<SubstringPropertyModel> CombineWithTemplateSubstrings(IList<SubstringPropertyModel> primary, string template);

        /// <summary>
        /// Validates that every substring used by a template has populated print data.
        /// </summary>
        /// <param name="templateName">The selected template name.</param>
        /// <param name="subStringList">The substring values available for printing.</param>
        /// <exception cref="PrintConfigurationException">Thrown when a template requires unavailable substring data.</exception>
        void ValidateUsedSubStringInTemplate(string templateName, IList<SubstringPropertyModel> subStringList);

        /// <summary>
        /// Opens a template document on a printer.
        /// </summary>
        /// <param name="templatePath">The root-relative template path.</param>
        /// <param name="printer">The printer name.</param>
        /// <returns>The driver-specific document handle.</returns>
        object OpenTemplateDocument(string templatePath, string printer);

        /// <summary>
        /// Closes a driver-specific template document.
        /// </summary>
        /// <param name="document">The document returned by <see cref="OpenTemplateDocument"/>.</param>
        void CloseTemplateDocument(object document);

        /// <summary>
        /// Initializes the underlying print driver and returns this service for fluent use.
        /// </summary>
        /// <returns>The initialized template service.</returns>
        ITemplateService InitialiseEngine();

        /// <summary>
        /// Releases the underlying print driver.
        /// </summary>
        void ReleaseEngine();
    }
}
