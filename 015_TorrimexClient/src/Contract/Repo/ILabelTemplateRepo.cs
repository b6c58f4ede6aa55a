using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.LabelTemplates;
using Torrimex.Client.Model.Query;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Create, update, query and delete label templates, plus downloading template files. It also
    /// inherits the upload contract.
    /// </summary>
    public interface ILabelTemplateRepo : IBaseWebRepo, IUploadLabelTemplateRepo
    {
        /// <summary>
        /// Creates the specified Label Template for collection on the server.
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        Task<LabelTemplateDetailDto> CreateLabelTemplate(AddLabelTemplateDto dto);

        /// <summary>
        /// Updates an existing label template for collection on the server.
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        Task<LabelTemplateDetailDto> UpdateLabelTemplate(UpdateLabelTemplateDto dto);

        /// <summary>
        /// Returns a collection of Label Templates based on the provided query options.
        /// </summary>
        /// <param name="options">Query options to apply to the Label Template</param>
        /// <returns>Collection of Label Templates</returns>
        Task<PageResult<LabelTemplateSummaryDto>> QueryLabelTemplates(IRestQuery<LabelTemplateSummaryDto> options);

        /// <summary>
        /// Deletes a specified label template from the database.
        /// </summary>
        /// <param name="labelTemplateId">id of label template</param>
        /// <returns></returns>
        Task<bool> DeleteLabelTemplate(Guid labelTemplateId);

        /// <summary>
        /// Returns a list of all label templates.
        /// This can be used to check if a label template is updated
		/// without downloading the individual templates.
        /// </summary>
        /// <param name="hash">Hash of catalogue</param>
        /// <returns></returns>
        Task<LabelTemplateCatalogueDto> GetLabelTemplateCatalogue(string hash);

        /// <summary>
        /// Returns the Http response message for the label template
        /// specified by a label template url. 
        /// </summary>
        /// <param name="labelTemplateUrl"></param>
        /// <param name="organisationId"></param>
        /// <param name="sas"></param>
        /// <param name="expiry"></param>
        /// <param name="friendlyName"></param>
        /// <returns></returns>
        Task<HttpResponseMessage> GetLabelTemplate(string labelTemplateUrl, string organisationId, string sas, string expiry, string friendlyName);
    }
}
