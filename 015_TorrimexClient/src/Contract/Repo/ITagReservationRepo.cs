/*
 * Declares an asynchronous web repository contract for reserving a quantity of tags for one SKU.
 */
using System;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.TagReservation;

namespace Torrimex.Client.Contract.Repo
{
    public interface ITagReservationRepo : IBaseWebRepo
    {
        /// <summary>
        /// Resolves to a single reservation DTO for the requested count.
        /// </summary>
        Task<TagReservationDto> ReserveTagsForSku(Guid skuId, int quantity);
    }
}
