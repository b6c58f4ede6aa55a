using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Inventory;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for 
    /// CRUD operations against the Squid Web Api for Inventory Settings
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="InventorySettingsRepo"/>
    /// <seealso cref="IBaseWebRepo"/>
    public interface IInventorySettingsRepo : IBaseWebRepo
    {
        /// <summary>
        /// Organisation and place setters take the same AddInventorySettingsDto. Unlike
        /// GetPlaceInventorySettings, the place setter takes no place id argument.
        /// </summary>
        Task<InventorySettingsDto> SetOrganisationInventorySettings(AddInventorySettingsDto settingsdto);
        Task<InventorySettingsDto> SetPlaceInventorySettings(AddInventorySettingsDto settingsdto);
        Task<InventorySettingsDto> GetOrganisationInventorySettings();
        /// <summary>
        /// Place settings are looked up by place id. Organisation settings need no id.
        /// </summary>
        Task<InventorySettingsDto> GetPlaceInventorySettings(Guid placeId);

    }
}
