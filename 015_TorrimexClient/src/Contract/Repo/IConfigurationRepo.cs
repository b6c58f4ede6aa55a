/*
 * Declares web API access to two areas: reading system configuration and customisations, and
 * managing system event subscriptions. Subscriptions can be queried by OData string, by typed
 * IRestQuery for one page, or by continuation for an IQueryResult. They can also be fetched by id,
 * listed for the logged-in user or the logged-in agent, added, and deleted, with deletion
 * reporting success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Configuration;
using Torrimex.Client.Model.Dto.SystemEventSubscriptions;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface IConfigurationRepo: IBaseWebRepo
    {
        //Configurations
        Task<ConfigurationDto> GetConfigurations();
        Task<CustomisationsDto> GetCustomisations();

        //SystemEventSubscription
        Task<PageResult<SystemEventSubscriptionSummaryDto>> QueryEventSubscriptions(string oDataQueryOptions = null);
        Task<PageResult<SystemEventSubscriptionSummaryDto>> QueryEventSubscriptions(IRestQuery<SystemEventSubscriptionSummaryDto> query);
        Task<IQueryResult<SystemEventSubscriptionSummaryDto>> QueryEventSubscriptionsContinuation(IRestQuery<SystemEventSubscriptionSummaryDto> query);
        Task<SystemEventSubscriptionDetailDto> GetEventSubscriptionById(Guid id);
        Task<List<SystemEventSubscriptionDetailDto>> GetEventSubscriptionsForLoggedInUser();
        Task<List<SystemEventSubscriptionDetailDto>> GetEventSubscriptionsForLoggedInAgent();
        Task<SystemEventSubscriptionDetailDto> AddEventSubscription(AddSystemEventSubscriptionDto addDto);
        Task<bool> DeleteEventSubscription(Guid id);
    }
}
