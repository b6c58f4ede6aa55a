using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.TagAccess;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="TagAccessPolicy" /> related actions
    /// </summary>
    public interface ITagAccessPolicyRepo : IBaseWebRepo
    {
        /// <summary>
        /// Gets the tag access policy with a specific identifier.
        /// </summary>
        /// <param name="id">The tag access policy identifier.</param>
        /// <returns>requested tag access policy</returns>
        /// <exception cref="MissingEntityException">Thrown if a policy with that identifier is not found</exception>
        Task<TagAccessPolicyDetailDto> GetTagAccessPolicyById(Guid id);

        /// <summary>
        /// Gets the tag access <see cref="TagAccessPolicy"/> for scope.
        /// </summary>
        /// <param name="scope">The <see cref="TagAccessPolicyScope"/> for the policy.</param>
        /// <returns>requested tag access policy</returns>
        /// <exception cref="MissingEntityException">Thrown if a policy with that identifier is not found</exception>
        Task<TagAccessPolicyDetailDto> GetTagAccessPolicyForScope(TagAccessPolicyScope scope);
        /// <summary>
        /// Gets the tag access <see cref="TagAccessPolicy"/> specified for a sku.
        /// </summary>
        /// <param name="id">The unique id for the sku.</param>
        /// <returns>requested tag access policy</returns>
        /// <exception cref="MissingEntityException">Thrown if a policy with that identifier is not found</exception>
        Task<TagAccessPolicyDetailDto> GetTagAccessPolicyForSku(Guid id);

        /// <summary>
        /// Returns a paged result of <see cref="TagAccessPolicySummaryDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="TagAccessPolicySummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="TagAccessPolicySummaryDto"/>
        /// </example>
        Task<PageResult<TagAccessPolicySummaryDto>> QueryTagAccessPolicies(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="userQuery">user query</param>
        /// <returns>Paged result of <see cref="TagAccessPolicySummaryDto"/></returns>
        Task<PageResult<TagAccessPolicySummaryDto>> QueryTagAccessPolicies(IRestQuery<TagAccessPolicySummaryDto> userQuery);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TagAccessPolicySummaryDto"/></returns>
        Task<IQueryResult<TagAccessPolicySummaryDto>> QueryTagAccessPoliciesContinuation(IRestQuery<TagAccessPolicySummaryDto> query);

        /// <summary>
        /// Creates a new tag access policy.
        /// </summary>
        /// <param name="addDto">The add policy dto.</param>
        /// <returns>the created policy</returns>
        Task<TagAccessPolicyDetailDto> CreateTagAccessPolicy(AddTagAccessPolicyDto addDto);

        /// <summary>
        /// Updates the tag access policy.
        /// </summary>
        /// <param name="updateDto">The update policy dto.</param>
        /// <returns>requested tag access policy</returns>
        Task<TagAccessPolicyDetailDto> UpdateTagAccessPolicy(UpdateTagAccessPolicyDto updateDto);

        /// <summary>
        /// Adds a access password to tag access policy.
        /// </summary>
        /// <param name="updateDto">The add access password dto.</param>
        /// <returns>updated tag access policy</returns>
        /// <exception cref="ApiException">Thrown if policy is in a state where the action is not able to be performed</exception>
        Task<TagAccessPolicyDetailDto> AddAccessPassword(AddTagAccessPasswordDto updateDto);

        /// <summary>
        /// Sets the active access password.
        /// </summary>
        /// <param name="updateDto">The set active access password dto.</param>
        /// <returns>updated tag access policy</returns>
        /// <exception cref="ApiException">Thrown if policy is in a state where the action is not able to be performed</exception>
        Task<TagAccessPolicyDetailDto> SetActiveAccessPassword(SetActiveTagAccessPasswordDto updateDto);

        /// <summary>
        /// Deletes the tag access policy.
        /// </summary>
        /// <param name="id">The tag access policy identifier.</param>
        /// <returns>true if policy was deleted</returns>
        /// <exception cref="ApiException">Thrown if policy is in a state where the action is not able to be performed</exception>
        /// <exception cref="MissingEntityException">Thrown if policy is unable to be found</exception>
        Task<bool> DeleteTagAccessPolicy(Guid id);
    }
}
