using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.PasswordPolicies;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for
    /// Query operations against the Squid Web Api for password policy
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="PasswordPolicyRepo"/>
    /// <seealso cref="IBaseWebRepo"/>
    public interface IPasswordPolicyRepo : IBaseWebRepo
    {
        /// <summary>
        /// Only a raw OData string query is offered here, with no built-query or continuation
        /// overload.
        /// </summary>
        Task<PageResult<PasswordPolicySummaryDto>> QueryItems(string oDataQueryOptions = null);
        Task<PasswordPolicyDetailDto> GetPolicy(Guid Id);
        /// <summary>
        /// Update sends and returns the detail Dto itself, not a separate update Dto.
        /// </summary>
        Task<PasswordPolicyDetailDto> UpdatePolicy(PasswordPolicyDetailDto policyDto);
    }
}
