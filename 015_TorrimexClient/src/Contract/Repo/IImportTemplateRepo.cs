using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.FileImportTemplateDtos;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for 
    /// Query operations against the Squid Web Api for Import templates
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="ImportTemplateRepo"/>
    /// <seealso cref="IBaseWebRepo"/>
    public interface IImportTemplateRepo : IBaseWebRepo
    {
        /// <summary>
        /// Gets an OData result set of 
        /// Import templates from the web api
        /// </summary>
        /// <param name="oDataQueryOptions">
        /// String containing valid Odata parameters        
        /// </param>
        /// <returns>
        /// List of Import template Dtos
        /// </returns>
        Task<PageResult<FileImportTemplateSummaryDto>> QueryImportTemplates(string oDataQueryOptions = null);

        /// <summary>
        /// Overload taking a built query object instead of a raw OData string. Both overloads
        /// return the same PageResult shape.
        /// </summary>
        Task<PageResult<FileImportTemplateSummaryDto>> QueryImportTemplates(IRestQuery<FileImportTemplateSummaryDto> query);
        /// <summary>
        /// Continuation follows an initial query with a further request. It returns IQueryResult
        /// rather than PageResult, unlike the two overloads above.
        /// </summary>
        Task<IQueryResult<FileImportTemplateSummaryDto>> QueryImportTemplatesContinuation(IRestQuery<FileImportTemplateSummaryDto> query);

        /// <summary>
        /// Create and update take separate input Dtos, but both return the full detail Dto.
        /// </summary>
        Task<FileImportTemplateDetailDto> CreateImportTemplate(AddFileImportTemplateDto addDto);
        Task<FileImportTemplateDetailDto> UpdateImportTemplate(UpdateFileImportTemplateDto updateDto);

        /// <summary>
        /// Named plain Delete here, and returns a bool result.
        /// </summary>
        Task<bool> Delete(Guid id);

        Task<FileImportTemplateDetailDto> GetImportTemplateById(Guid id);


    }
}
