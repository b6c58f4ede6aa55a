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
        Task<PageResult<TemplateSummaryDto>> QueryTemplates(string oDataQueryOptions = null);

        Task<PageResult<TemplateSummaryDto>> QueryTemplates(IRestQuery<TemplateSummaryDto> query);

        Task<IQueryResult<TemplateSummaryDto>> QueryTemplatesContinuation(IRestQuery<TemplateSummaryDto> query);

        Task<TemplateDetailDto> GetTemplateById(Guid id);

        Task<TemplateDetailDto> CreateTemplate(AddTemplateDto addDto);

        Task<TemplateDetailDto> UpdateTemplate(UpdateTemplateDto updateDto);

        Task<bool> DeleteTemplate(Guid id);

        Task<List<Guid>> GetDeletedTemplates(long? deletedOnOrAfter);

        Task<PageResult<TemplateSummaryDto>> GetTemplatesForType(TemplateFor templateTarget);
    }
}
