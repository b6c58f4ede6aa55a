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
        Task<PageResult<PersonSummaryDto>> QueryPersons(string oDataQueryOptions = null);

        Task<PageResult<PersonSummaryDto>> QueryPersons(IRestQuery<PersonSummaryDto> query);

        Task<IQueryResult<PersonSummaryDto>> QueryPersonsContinuation(IRestQuery<PersonSummaryDto> query);

        Task<PersonDetailDto> GetPersonById(Guid id);

        Task<PersonDetailDto> CreatePerson(AddPersonDto addDto);

        Task<PersonDetailDto> UpdatePerson(UpdatePersonDto updateDto);

        Task<PersonDetailDto> UpdatePersonTag(UpdatePersonTagDto updateDto);

        Task<PersonDetailDto> UpdatePersonPlace(UpdatePersonPlaceDto updateDto);

        Task<bool> DeletePerson(Guid id);

        Task<List<Guid>> GetDeletedPersons(long? deletedOnOrAfter);

        Task<bool> AddPersonEventRecord(AddEventRecordDto addDto);
    }
}
