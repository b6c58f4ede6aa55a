using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Lite.Extensions;

namespace Melvetor.Squid.Services
{
    /// <summary>
    /// Provides simple loose coupled persistent settings service
    /// </summary>
    /// <typeparam name="T">Any entity that you wish to be provided access to settings with</typeparam>
    public class SettingsService<T> : ISettingsService<T>
        where T : class, IEntity, new()
    {
        #region Properties

        /// <summary>
        /// Every read and write of the single settings record goes through this service and is
        /// serialised by _settingsLock.
        /// </summary>
        private readonly IEntityService<T> _entityService;

        /// <summary>
        /// Diagnostic property only - The last datetime that the settings file was updated
        /// </summary>
        public DateTime LastUpdatedUtc { get; private set; }

        public string FolderMask => _entityService.FolderMask;

        public string GetFullDirectoryPath() => _entityService.GetFullDirectoryPath();

        /// <summary>
        /// One permit shared by the sync and async methods, so a blocking call and an awaiting call
        /// never overlap. Not reentrant: a method holding it must not call another one here.
        /// </summary>
        private readonly SemaphoreSlim _settingsLock = new SemaphoreSlim(1, 1);
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a settings service, setting up file locations etc
        /// </summary>
        /// <param name="entityService"></param>
        public SettingsService(IEntityService<T> entityService)
        {
            _entityService = entityService;
            LastUpdatedUtc = DateTime.MinValue;
            // Fixes the storage folder before any read or write, so all settings of every type
            // share the "settingstorage" folder.
            _entityService.SetStorageFolder("settingstorage");

        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Retrieves the settings from the file system in an Async way
        /// If the settings do not exist, default settings are sent back
        /// Preferred because is thread safe whilst locking file system
        /// </summary>
        /// <returns></returns>
        public async Task<T> GetSettingsAsync()
        {
            // Held across the read and the cleanup deletes, so a concurrent SetSettingsAsync
            // cannot add a record between choosing the survivor and deleting the others.
            await _settingsLock.WaitAsync();
            try
            {

                //load the settings if any exist, or create a new collection object

                var settingsCollection = await _entityService.GetAllAsync();

                // Nothing stored yet is not an error: callers get a fresh default T, and nothing
                // is written back.
                if (settingsCollection == null || !settingsCollection.Any())
                {
                    //return defaults
                    return new T();
                }

                // The first record returned is kept; which one that is depends on the order GetAll
                // yields.
                var result = settingsCollection.FirstOrDefault();

                //if more than 1, cleanup the earlier ones
                if (settingsCollection.Count() > 1)
                {
                    // Reference comparison, so only the exact kept instance is spared. With three
                    // stored records, two are deleted and one remains.
                    foreach (var settings in settingsCollection.Where(x => x != result))
                    {
                        await _entityService.DeleteAsync(settings);
                    }
                }


                //if the deep copy gives nothing back, fall back to new settings
                result = result?.DeepCopy<T>() ?? new T();

                // A deep copy is returned, so caller edits do not reach storage until SetSettings
                // is called.
                return result;
            }
            finally
            {
                _settingsLock.Release();
            }
        }


        /// <summary>
        /// Retrieves the settings from the file system
        /// If the settings do not exist, default settings are sent back
        /// </summary>
        /// <returns></returns>
        public T GetSettings()
        {
            // Same single permit as the async path; a blocking Wait here can stall if called on a
            // thread that an awaiting holder needs to resume on.
            _settingsLock.Wait();
            try
            {

                //load the settings if any exist, or create a new collection object

                var settingsCollection = _entityService.GetAll();

                if (settingsCollection == null || !settingsCollection.Any())
                {
                    //return defaults
                    return new T();
                }

                // Same survivor rule as GetSettingsAsync: keep the first, delete the rest.
                var result = settingsCollection.FirstOrDefault();

                //if more than 1, cleanup the earlier ones
                if (settingsCollection.Count() > 1)
                {
                    foreach (var settings in settingsCollection.Where(x => x != result))
                    {
                        _entityService.Delete(settings);
                    }
                }


                //if the deep copy gives nothing back, fall back to new settings
                result = result?.DeepCopy<T>() ?? new T();

                return result;
            }
            finally
            {
                _settingsLock.Release();
            }
        }

        /// <summary>
        /// Sets the Settings asynchronously, useful when you want to make sure it gets handled on a thread
        /// </summary>
        /// <param name="settings">the settings to be stored in the expected directory locations</param>
        public async Task SetSettingsAsync(T settings)
        {
            await _settingsLock.WaitAsync();
            try
            {
                await _entityService.SetAsync(settings);

                // Only set after the store call returns; if SetAsync throws, LastUpdatedUtc keeps
                // its earlier value.
                LastUpdatedUtc = DateTime.UtcNow;
            }
            finally
            {
                _settingsLock.Release();
            }
        }

        /// <summary>
        /// Sets the Settings
        /// </summary>
        /// <param name="settings">the settings to be stored in the expected directory locations</param>
        public void SetSettings(T settings)
        {
            _settingsLock.Wait();
            try
            {
                _entityService.Set(settings);

                LastUpdatedUtc = DateTime.UtcNow;
            }
            finally
            {
                _settingsLock.Release();
            }
        }


        public void SetFolderMask(string mask)
        {
            // Locked so the mask cannot change partway through a get or set that is using the
            // folder path.
            _settingsLock.Wait();
            try
            {
                _entityService.SetMask(mask);
            }
            finally
            {
                _settingsLock.Release();
            }
        }

        #endregion
    }
}
