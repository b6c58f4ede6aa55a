namespace Torrimex.Client.Contract.Repo.Offline
{
    /// <summary>
    /// Options shared by every offline repo, such as syncing detail entities.
    /// </summary>
    public partial interface IBaseOfflineRepo
    {
        /** 
        * If set to True this flags the SDK to sync detail entities, when downloading summary entities for offline backed entities. 
        * Useful for testing in dev.
        **/
        bool SyncDetailEntities { get; set; }
    }
}
