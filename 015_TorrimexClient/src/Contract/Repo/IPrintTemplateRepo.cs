/*
 * Declares the client contract for print templates. Lists are read as a page from a raw options
 * string or a typed IRestQuery, or as a continuation result, with get, create, update and delete
 * by id.
 */
using System;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.PrintTemplates;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface IPrintTemplateRepo : IBaseWebRepo
    {
        Task<PageResult<PrintTemplateDetailDto>> Query(string oDataQueryOptions = null);

        Task<PageResult<PrintTemplateDetailDto>> Query(
            IRestQuery<PrintTemplateDetailDto> query);

        Task<IQueryResult<PrintTemplateDetailDto>> QueryContinuation(
            IRestQuery<PrintTemplateDetailDto> query);

        Task<PrintTemplateDetailDto> Get(Guid id);

        Task<PrintTemplateDetailDto> Create(PrintTemplateDetailDto reasonDto);
        Task<PrintTemplateDetailDto> Update(PrintTemplateDetailDto dto);

        /// <summary>
        /// Returns only a bool, while create and update return a PrintTemplateDetailDto.
        /// </summary>
        Task<bool> Delete(Guid id);
    }
}
