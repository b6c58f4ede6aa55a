using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Persons;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{

    /// <summary>
    /// Offline Person Repo.
    /// </summary>
    public interface IOfflineBackedPersonRepo : IOfflineRepoBase<PersonSummaryDto, PersonDetailDto>, IBasePersonRepo, IUploadMediaRepo<PersonDetailDto>
    {

        /// <summary>
        /// Delete a Person.
        /// </summary>
        /// <param name="itemId">The person id.</param>
        /// <param name="addToCache"></param>
        Task<bool> DeletePerson(Guid itemId, bool addToCache = true);

        /// <summary>
        /// Create a Person.
        /// </summary>
        /// <param name="addDto">Person create model.</param>
        /// <param name="addToCache"></param>
        Task<PersonDetailDto> CreatePerson(AddPersonDto addDto, bool addToCache = true);

        /// <summary>
        /// Update a Person.
        /// </summary>
        /// <param name="updateDto">Person object to update.</param>
        /// <param name="addToCache"></param>
        Task<PersonDetailDto> UpdatePerson(UpdatePersonDto updateDto, bool addToCache = true);

        /// <summary>
        /// Update a Person Tag.
        /// </summary>
        /// <param name="updateDto">Person update tag model.</param>
        /// <param name="addToCache"></param>
        Task<PersonDetailDto> UpdatePersonTag(UpdatePersonTagDto updateDto, bool addToCache = true);

        /// <summary>
        /// Update a Person Place.
        /// </summary>
        /// <param name="updateDto">Person update place model.</param>
        /// <param name="addToCache"></param>
        Task<PersonDetailDto> UpdatePersonPlace(UpdatePersonPlaceDto updateDto, bool addToCache = true);

    }
}
