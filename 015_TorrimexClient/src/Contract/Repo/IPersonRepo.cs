using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for 
    /// Query/Update operations against the Squid Web Api for Persons
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="PersonRepo"/>
    /// <seealso cref="IBaseWebRepo"/>
    public interface IPersonRepo : IBasePersonRepo, IBaseWebRepo,
        IUploadMediaRepo<PersonDetailDto>, IUploadMediaRepo
    {
        /// <summary>
        /// Get persons with a certain property and value
        /// </summary>
        /// <returns>Task with list of Person Dtos</returns>
        Task<IList<PersonDetailDto>> GetPersonsWithProperty(string propertyName, string propertyValue);

        /// <summary>
        /// Get all persons with detail, including user defined property and category values.
        /// This call may be memory intensive on the server as it fetches all persons.
        /// </summary>
        /// <param name="dto">Filtering options.</param>
        /// <returns>Task with list of Person Dtos</returns>
        Task<List<PersonDetailDto>> GetDetailedPersons(GetDetailedPersonsDto dto);

        /// <summary>
        /// Event records scoped to one person by id. These are the same three query forms as
        /// IEventRecordRepo, with the person id as the first argument.
        /// </summary>
        Task<PageResult<EventRecordSummaryDto>> QueryPersonEventRecords(Guid id, string oDataQueryOptions = null);
        /// <summary>
        /// Same result as the string overload, but the OData parameters come from a built query
        /// object.
        /// </summary>
        Task<PageResult<EventRecordSummaryDto>> QueryPersonEventRecords(Guid id, IRestQuery<EventRecordSummaryDto> query);
        /// <summary>
        /// Continuation takes the person id again as well as the query. It returns IQueryResult
        /// rather than PageResult.
        /// </summary>
        Task<IQueryResult<EventRecordSummaryDto>> QueryPersonEventRecordsContinuation(Guid id, IRestQuery<EventRecordSummaryDto> query);
    }
}
