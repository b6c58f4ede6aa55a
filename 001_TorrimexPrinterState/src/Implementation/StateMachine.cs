using Torrimex.Printer.State.Contract;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Printer.State.Implementation
{
    /// <summary>
    /// Keeps a list of T in one JSON file and serializes every read and write through a single
    /// semaphore per instance. Two instances on the same file do not share the lock.
    /// </summary>
    public class StateMachine<T> : IStateMachine<T> where T : class
    {
        /// <summary>
        /// The deserialized collection of state.
        /// </summary>
        private IList<T> _stateCollection;

        /// <summary>
        /// The full file path.
        /// </summary>
        private readonly string _fullFilePath;

        /// <summary>
        /// The full directory path.
        /// </summary>
        public string FullDirPath => _fullDirPath;
        private readonly string _fullDirPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Melvetor Print", "Settings");

        /// <summary>
        /// The semaphore for locking the collection when accessing it.
        /// </summary>
        private SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Constructor that initialized the state file at the specified directory and name.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="migrateOldSettings">False skips moving the files of the old settings folder.</param>
        public StateMachine(string fileName, bool migrateOldSettings = true)
        {
            // Migrating settings if needed
            var oldAppDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torrimex Print");

            // The migration runs in every constructor call, but after the first one deletes the
            // old folder it does nothing.
            if (migrateOldSettings && Directory.Exists(oldAppDirPath))
            {
                // Creating the new state directory
                Directory.CreateDirectory(_fullDirPath);

                // Only top-level files are moved; a file already present in the new folder is kept
                // and the old copy is dropped.
                foreach(var filePath in Directory.GetFiles(oldAppDirPath))
                {
                    var newFilePath = Path.Combine(_fullDirPath, Path.GetFileName(filePath));
                    if (!File.Exists(newFilePath))
                        File.Copy(filePath, newFilePath);
                }

                // The old folder is removed with everything in it, including subfolders, once its
                // top-level files are copied.
                Directory.Delete(oldAppDirPath, true);
            }

            // The file name is joined to the shared settings folder, so each instance with a
            // different name keeps its own file there.
            _fullFilePath = Path.Combine(_fullDirPath, fileName);
        }

        #region Methods

        #region Getter
        /// <summary>
        /// Attempts to get the state entry based on the provided filter.
        /// If the state machine is not initialized, it is initialized internally.
        /// </summary>
        /// <param name="predicate">The filter condition which is delegate to the collection and the object is returned based on the outcome.</param>
        /// <returns>The resulting state entry.</returns>
        public async Task<T> GetState(Func<T, bool> predicate)
        {
            // The wait comes before the try so that Release in finally runs only after the lock
            // was actually taken.
            await _lock.WaitAsync();

            try
            {
                // Every public method loads lazily under the lock, so the first call of any kind
                // pays for the file read.
                if (_stateCollection == null)
                    await GetStateCollectionInternal();

                var result = _stateCollection?.FirstOrDefault(predicate);
                return result;
            }
            catch (Exception)
            {

            }
            finally
            {
                _lock.Release();
            }

            // This is reached only when an exception was swallowed above.
            return default(T);
        }

        /// <summary>
        /// Adds a state entry to the state collection. If not initialized, it is done internally.
        /// The collection is updated file.
        /// </summary>
        /// <param name="stateEntry"></param>
        /// <returns></returns>
        public async Task AddStateEntryAsync(T stateEntry)
        {
            await _lock.WaitAsync();

            try
            {
                if (_stateCollection == null)
                    await GetStateCollectionInternal();

                _stateCollection.Add(stateEntry);

                await SetStateCollectionInternal(_stateCollection);
            }
            catch (Exception)
            {

            }
            finally
            {
                _lock.Release();
            }
        }
        #endregion

        #region Updater
        /// <summary>
        /// Updates a state entry.
        /// Find the object within the collection
        /// Update the value and update the collection of the file.
        /// </summary>
        /// <param name="predicate"></param>
        /// <param name="propertyLambda"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public async Task UpdateStateEntryAsync<TProperty>(Func<T, bool> predicate, System.Linq.Expressions.Expression<Func<T, TProperty>> propertyLambda,  TProperty value)
        {
            await _lock.WaitAsync();

            try
            {
                if (_stateCollection == null)
                    await GetStateCollectionInternal();

                var result = _stateCollection?.FirstOrDefault(predicate);

                if (result != null)
                {
                    // The lambda body must be a plain member access such as x => x.Name, and that
                    // member must be a property; anything else throws and is swallowed below,
                    // leaving the entry and the file unchanged.
                    var memberExpression = ((System.Linq.Expressions.MemberExpression)propertyLambda.Body);
                    var property = memberExpression.Member as PropertyInfo;
                    property.SetValue(result, value, null);

                    await SetStateCollectionInternal(_stateCollection);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Updates the entry with the object supplied.
        /// If it does not exist, a state entry will be added.
        /// </summary>
        /// <param name="predicate"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public async Task UpdateStateEntryAsync(Func<T, bool> predicate, T newValue)
        {
            await _lock.WaitAsync();

            try
            {
                if (_stateCollection == null)
                    await GetStateCollectionInternal();

                var result = _stateCollection?.FirstOrDefault(predicate);
                if (result != null)
                {
                    // IndexOf locates the first element equal to the match; the entry is replaced
                    // in place, so its position in the file is kept.
                    _stateCollection[_stateCollection.IndexOf(result)] = newValue;
                    await SetStateCollectionInternal(_stateCollection);
                }
                else
                {
                    _stateCollection.Add(newValue);
                    await SetStateCollectionInternal(_stateCollection);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Same behaviour as UpdateStateEntryAsync with a new value, but the file is written once
        /// after either branch.
        /// </summary>
        public async Task AddOrUpdateStateEntryAsync(Func<T, bool> predicate, T newValue)
        {
            await _lock.WaitAsync();

            try
            {
                if (_stateCollection == null)
                    await GetStateCollectionInternal();

                var result = _stateCollection?.FirstOrDefault(predicate);

                // With several matches only the first is replaced; with none the value is
                // appended, so repeated calls with a predicate that never matches keep adding
                // entries.
                if (result != null)
                {
                    _stateCollection[_stateCollection.IndexOf(result)] = newValue;
                }
                else
                    _stateCollection.Add(newValue);

                await SetStateCollectionInternal(_stateCollection);
            }
            catch (Exception)
            {
            }
            finally
            {
                _lock.Release();
            }
        }
        #endregion

        /// <summary>
        /// Removes the first state entry matching the filter and updates the file.
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public async Task RemoveStateEntryAsync(Func<T, bool> predicate)
        {
            await _lock.WaitAsync();

            try
            {
                if (_stateCollection == null)
                    await GetStateCollectionInternal();

                var result = _stateCollection?.FirstOrDefault(predicate);

                if (result != null)
                {
                    _stateCollection?.Remove(result);

                    await SetStateCollectionInternal(_stateCollection);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _lock.Release();
            }
        }   

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        public void DeleteStateMachine(string name)
        {
            // Always throws; callers must not rely on this member.
            throw new NotImplementedException();
        }
        #endregion

        #region Internal Methods
        public async Task<IList<T>> GetStateCollectionAsync()
        {
            await _lock.WaitAsync();

            try
            {
                // Unlike the other public methods, this lets exceptions reach the caller. The
                // returned list is a copy of the cached instance.
                return new List<T>(await GetStateCollectionInternal());
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Blocks until the collection is loaded; for callers that cannot await.
        /// </summary>
        public IList<T> GetStateCollection()
        {
            return GetStateCollectionAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Public method to Replaces the collection and updates the file.
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        public async Task SetStateCollection(IList<T> collection)
        {
            await _lock.WaitAsync();

            try
            {
                await SetStateCollectionInternal(collection);
            }
            catch (Exception)
            {

            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Async method to get the state machine from file or not.
        /// 
        /// This is an internal method. 
        /// Does not handle any locks.
        /// </summary>
        /// <returns></returns>
        private async Task<IList<T>> GetStateCollectionInternal()
        {
            // Only the first load touches the disk; after that every call works on the cached
            // list under the lock.
            if (_stateCollection != null)
                return _stateCollection;

            if (!File.Exists(_fullFilePath))
                CreateStateMachine();

            // The field is cleared before the read so that a file holding no JSON, or text that is
            // not JSON, leaves it null, and the check below then substitutes an empty list; a
            // freshly created empty file therefore loads as zero entries. Any other failed read
            // (the file locked or unreadable) is not cached: an empty list is returned and the next
            // call reads again, so no write replaces entries that were never loaded.
            _stateCollection = null;

            try
            {
                await Task.Run(() =>
                {
                    var jsonString = File.ReadAllText(_fullFilePath);
                    // Deserializing into IList<T> makes Json.NET build a List<T>, so later Add,
                    // Remove and index assignment work on the loaded collection.
                    _stateCollection = JsonConvert.DeserializeObject<IList<T>>(jsonString);
                });
            }
            catch (JsonException)
            {
            }
            catch
            {
                return new List<T>();
            }

            if (_stateCollection == null)
                _stateCollection = new List<T>();

            return _stateCollection;
        }

        /// <summary>
        /// Create the location of the file.
        /// </summary>
        private void CreateStateMachine()
        {
            if (!Directory.Exists(_fullDirPath))
                Directory.CreateDirectory(_fullDirPath);

            // File.Create leaves a zero-length file, which the loader turns into an empty list.
            using (var file = File.Create(_fullFilePath))
            {
                //Do not remove this. Brackets are necessary to dispose the file stream
            }
        }

        /// <summary>
        /// Replaces the collection and updates the file.
        /// This is an internal method. 
        /// Does not handle any locks.
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        private async Task SetStateCollectionInternal(IList<T> collection)
        {
            try
            {
                // The given list becomes the cached collection itself, so a caller that keeps it
                // and edits it later changes what the next write saves.
                _stateCollection = collection;

                await Task.Run(() =>
                {
                    // A collection set before any was read may be the first write of the file.
                    Directory.CreateDirectory(Path.GetDirectoryName(_fullFilePath));
                    // The whole collection is rewritten on every change; the file always holds a
                    // single JSON array.
                    File.WriteAllText(_fullFilePath, JsonConvert.SerializeObject(_stateCollection));
                });
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
