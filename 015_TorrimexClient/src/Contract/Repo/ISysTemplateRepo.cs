using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="SysTemplate"/> related actions
    /// </summary>
    public interface ISysTemplateRepo : IBaseWebRepo
    {
        /// <summary>
        /// Returns a paged result of <see cref="TemplateSummaryDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="TemplateSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="TemplateSummaryDto"/>
        /// </example>
        Task<PageResult<TemplateSummaryDto>> QuerySysTemplates(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TemplateSummaryDto"/></returns>
        Task<PageResult<TemplateSummaryDto>> QuerySysTemplates(IRestQuery<TemplateSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TemplateSummaryDto"/></returns>
        Task<IQueryResult<TemplateSummaryDto>> QuerySysTemplatesContinuation(IRestQuery<TemplateSummaryDto> query);

        /// <summary>
        /// Gets the system template by its unique id.
        /// </summary>
        /// <param name="id">The templates unique identifier.</param>
        /// <returns>The 'empty' template for the provided id</returns>
        /// <exception cref="MissingEntityException">Thrown if the request template is not found</exception>
        Task<TemplateDetailDto> GetSysTemplateById(Guid id);
        /// <summary>
        /// Gets the 'empty' template for an device. This template has no 'Setting' but includes all available properties
        /// </summary>
        /// <param name="name">The name of the load profile</param>
        /// <returns>The 'empty' template for the name</returns>
        /// <exception cref="MissingEntityException">Thrown if the request template is not found</exception>
        Task<TemplateDetailDto> GetDeviceTemplate(string name);
        /// <summary>
        /// Gets the 'empty' template for a portal rule. This template has no 'Setting' but includes all available properties 
        /// </summary>
        /// <param name="name">The name of the portal rule</param>
        /// <returns>The 'empty' template for the name</returns>
        /// <exception cref="MissingEntityException">Thrown if the request template is not found</exception>
        Task<TemplateDetailDto> GetPortalRuleTemplate(string name);
        /// <summary>
        /// Gets the 'empty' template for an agent. This template has no 'Setting' but includes all available properties
        /// </summary>
        /// <param name="name">The name of the agent</param>
        /// <returns>The 'empty' template for the name</returns>
        /// <exception cref="MissingEntityException">Thrown if the request template is not found</exception>
        Task<TemplateDetailDto> GetAgentTemplate(string name);
        /// <summary>
        /// Gets the 'empty' template for an agent. This template has no 'Setting' but includes all available properties
        /// </summary>
        /// <param name="agentType">The type of agent</param>
        /// <returns>The 'empty' template for the agent</returns>
        /// <exception cref="MissingEntityException">Thrown if the request template is not found</exception>
        Task<TemplateDetailDto> GetAgentTemplateFor(LicenseAgentType agentType);
        /// <summary>
        /// Gets the 'empty' template for a portal rule. This template has no 'Setting' but includes all available properties 
        /// </summary>
        /// <param name="ruleType">The type of portal rule</param>
        /// <returns>The 'empty' template for the name</returns>
        /// <exception cref="MissingEntityException">Thrown if the request template is not found</exception>
        Task<TemplateDetailDto> GetPortalRuleTemplateFor(PortalRuleType ruleType);
        /// <summary>
        /// Gets the 'empty' template for an device. This template has no 'Setting' but includes all available properties
        /// </summary>
        /// <param name="deviceType">The type of device</param>
        /// <returns>The 'empty' template for the device type</returns>
        /// <exception cref="MissingEntityException">Thrown if the request template is not found</exception>
        Task<TemplateDetailDto> GetDeviceTemplateFor(DeviceType deviceType);
    }
}
