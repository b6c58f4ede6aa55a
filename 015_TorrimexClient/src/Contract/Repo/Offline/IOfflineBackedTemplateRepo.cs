using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Templates;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{

    /// <summary>
    /// Template repo that also stores entities locally and keeps cached requests. Each write takes
    /// addToCache, which defaults to true, so a plain call opts into caching unless the caller
    /// passes false.
    /// </summary>
    public interface IOfflineBackedTemplateRepo : IOfflineRepoBase<TemplateSummaryDto, TemplateDetailDto>, IBaseTemplateRepo
    {

        /// <summary>
        /// Delete an Template.
        /// </summary>
        /// <param name="itemId">The id of the Template.</param>
        Task<bool> DeleteTemplate(Guid itemId, bool addToCache = true);

        /// <summary>
        /// Create a Template.
        /// </summary>
        /// <param name="item">Template object to add.</param>
        Task<TemplateDetailDto> CreateTemplate(AddTemplateDto item, bool addToCache = true);

        /// <summary>
        /// Update a Template.
        /// </summary>
        /// <param name="updateDto">Template object to update.</param>
        Task<TemplateDetailDto> UpdateTemplate(UpdateTemplateDto updateDto, bool addToCache = true);

    }

}
