using System;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Inventory;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of inventories.
    /// </summary>
    public interface IInventoryRepo : IBaseWebRepo
    {
        /// <summary>
        /// The inventory with the id.
        /// </summary>
        Task<InventoryDetailDto> GetInventory(Guid id);
    }
}
