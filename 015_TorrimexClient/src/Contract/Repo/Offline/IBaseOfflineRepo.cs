/*
 * Declares the name, sync status and item synchronization that each offline repository exposes.
 */
using System.Threading.Tasks;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Contract.Repo.Offline
{
    public partial interface IBaseOfflineRepo
    {
        string Name { get; }
        OfflineRepoSyncStatus SyncStatus { get; }
        Task<bool> SyncItemsAsync();
    }
}
