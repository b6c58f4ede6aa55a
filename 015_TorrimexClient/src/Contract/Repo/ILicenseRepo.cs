using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Licenses;
using Torrimex.Client.Model.Query;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for 
    /// Query operations against the Squid Web Api for Licenses
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="LicenseRepo"/>
    /// <seealso cref="IBaseWebRepo"/>
    public interface ILicenseRepo : IBaseWebRepo
    {
        /// <summary>
        /// Agent and module licences each offer the same three query forms: raw OData string, built
        /// query, and continuation.
        /// </summary>
        Task<PageResult<ReadLicenseAgentDto>> QueryAgentLicenses(string oDataQueryOptions = null);
        Task<PageResult<ReadLicenseAgentDto>> QueryAgentLicenses(IRestQuery<ReadLicenseAgentDto> query);
        /// <summary>
        /// Continuation returns IQueryResult, whereas the first two forms return PageResult.
        /// </summary>
        Task<IQueryResult<ReadLicenseAgentDto>> QueryAgentLicensesContinuation(IRestQuery<ReadLicenseAgentDto> query);
        Task<PageResult<ReadLicenseModuleDto>> QueryModuleLicenses(string oDataQueryOptions = null);
        Task<PageResult<ReadLicenseModuleDto>> QueryModuleLicenses(IRestQuery<ReadLicenseModuleDto> query);
        Task<IQueryResult<ReadLicenseModuleDto>> QueryModuleLicensesContinuation(IRestQuery<ReadLicenseModuleDto> query);
        /// <summary>
        /// The two overloads differ only in argument type: a Guid id or a string key.
        /// </summary>
        Task<ReadLicenseAgentDto> GetAgentLicense(Guid id);
        Task<ReadLicenseAgentDto> GetAgentLicense(string key);
    }
}
