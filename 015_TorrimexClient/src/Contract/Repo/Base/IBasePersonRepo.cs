using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Persons: query, fetch, create, update and delete; shared by the online repo and the
    /// offline-backed one.
    /// </summary>
    public interface IBasePersonRepo : IBaseWebRepo
    {
        /// <summary>
        /// One page of persons matching the OData options; the total count is always asked for.
        /// </summary>
        Task<PageResult<PersonSummaryDto>> QueryPersons(string oDataQueryOptions = null);

        /// <summary>
        /// One page of persons matching the query.
        /// </summary>
        Task<PageResult<PersonSummaryDto>> QueryPersons(IRestQuery<PersonSummaryDto> query);

        /// <summary>
        /// One page of persons for the query, kept with it so the next page can be asked for.
        /// </summary>
        Task<IQueryResult<PersonSummaryDto>> QueryPersonsContinuation(IRestQuery<PersonSummaryDto> query);

        /// <summary>
        /// The person with the id.
        /// </summary>
        Task<PersonDetailDto> GetPersonById(Guid id);

        /// <summary>
        /// Creates a person.
        /// </summary>
        Task<PersonDetailDto> CreatePerson(AddPersonDto addDto);

        /// <summary>
        /// Updates a person.
        /// </summary>
        Task<PersonDetailDto> UpdatePerson(UpdatePersonDto updateDto);

        /// <summary>
        /// Changes a person's tag.
        /// </summary>
        Task<PersonDetailDto> UpdatePersonTag(UpdatePersonTagDto updateDto);

        /// <summary>
        /// Moves a person to a place.
        /// </summary>
        Task<PersonDetailDto> UpdatePersonPlace(UpdatePersonPlaceDto updateDto);

        /// <summary>
        /// Deletes the person; true when the server removed it.
        /// </summary>
        Task<bool> DeletePerson(Guid id);

        /// <summary>
        /// The ids of the persons deleted since the time (null: all of them).
        /// </summary>
        Task<List<Guid>> GetDeletedPersons(long? deletedOnOrAfter);

        /// <summary>
        /// Adds an event record to the person.
        /// </summary>
        Task<bool> AddPersonEventRecord(AddEventRecordDto addDto);
    }
}
