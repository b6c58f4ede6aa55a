/*
 * Extends the base collection repository with a lookup by id that returns the advanced collection
 * detail.
 */
using System;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Collections;

namespace Torrimex.Client.Contract.Repo
{
    public interface ICollectionRepo : IBaseCollectionRepo
    {
        Task<CollectionAdvancedDetailDto> GetAdvancedCollectionById(Guid id);
    }
}
