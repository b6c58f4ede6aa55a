using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Templates: query, fetch, create, update and delete; shared by the online repo and the
    /// offline-backed one.
    /// </summary>
    public interface IBaseTemplateRepo : IBaseWebRepo
    {
        /// <summary>
        /// One page of templates matching the OData options; the total count is always asked for.
        /// </summary>
        Task<PageResult<TemplateSummaryDto>> QueryTemplates(string oDataQueryOptions = null);

        /// <summary>
        /// One page of templates matching the query.
        /// </summary>
        Task<PageResult<TemplateSummaryDto>> QueryTemplates(IRestQuery<TemplateSummaryDto> query);

        /// <summary>
        /// One page of templates for the query, kept with it so the next page can be asked for.
        /// </summary>
        Task<IQueryResult<TemplateSummaryDto>> QueryTemplatesContinuation(IRestQuery<TemplateSummaryDto> query);

        /// <summary>
        /// The template with the id.
        /// </summary>
        Task<TemplateDetailDto> GetTemplateById(Guid id);

        /// <summary>
        /// Creates a template.
        /// </summary>
        Task<TemplateDetailDto> CreateTemplate(AddTemplateDto addDto);

        /// <summary>
        /// Updates a template.
        /// </summary>
        Task<TemplateDetailDto> UpdateTemplate(UpdateTemplateDto updateDto);

        /// <summary>
        /// Deletes the template; true when the server removed it.
        /// </summary>
        Task<bool> DeleteTemplate(Guid id);

        /// <summary>
        /// The ids of the templates deleted since the time (null: all of them).
        /// </summary>
        Task<List<Guid>> GetDeletedTemplates(long? deletedOnOrAfter);

        /// <summary>
        /// The templates for one kind of entity.
        /// </summary>
        Task<PageResult<TemplateSummaryDto>> GetTemplatesForType(TemplateFor templateTarget);
    }
}
