using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Contract.Services;

namespace Melvetor.Squid.Services
{
    /// <summary>
    /// Keeps each entity as "{Id}.json" in {RootPath}[/{subFolder}]/{FolderMask}. The mask is the
    /// entity name plus "s" ("Users"), followed by the name of a derived service less
    /// "EntityService" ("UsersOverrides" for OverridesEntityService).
    /// </summary>
    public class EntityService<T> : IEntityService<T>
        where T : class, new()
    {
        private readonly ISerialiserService _serialiserService;
        private readonly IFileService _fileService;
        private readonly string _subFolder;

        /// <summary>
        /// The folder the entities are kept in, below the root (and sub folder).
        /// </summary>
        public string FolderMask { get; private set; }

        public EntityService(ISerialiserService serialiserService, IFileService fileService)
            : this(serialiserService, fileService, null)
        {
        }

        public EntityService(ISerialiserService serialiserService, IFileService fileService, string subFolder)
        {
            _serialiserService = serialiserService;
            _fileService = fileService;
            _subFolder = subFolder ?? "";
            SetMask(typeof(T).Name + "s");
        }

        /// <summary>
        /// The full path of the folder the entities are kept in.
        /// </summary>
        public string GetFullDirectoryPath()
        {
            return Path.Combine(_fileService.RootPath, _subFolder, FolderMask);
        }

        /// <summary>
        /// The entity with the id, or null when none is stored.
        /// </summary>
        public T Get(Guid id)
        {
            return Deserialise(_fileService.ReadFromDisk(GetFullDirectoryPath(), FileName(id)));
        }

        /// <summary>
        /// The entity with the id, or null when none is stored.
        /// </summary>
        public async Task<T> GetAsync(Guid id)
        {
            return Deserialise(await _fileService.ReadFromDiskAsync(GetFullDirectoryPath(), FileName(id)));
        }

        /// <summary>
        /// Stores the entity, replacing the one with the same id.
        /// </summary>
        public void Set(IEntity entity)
        {
            _fileService.WriteToDisk(_serialiserService.Serialise(entity), GetFullDirectoryPath(), FileName(entity.Id));
        }

        /// <summary>
        /// Stores the entity, replacing the one with the same id.
        /// </summary>
        public Task SetAsync(IEntity entity)
        {
            return _fileService.WriteToDiskAsync(_serialiserService.Serialise(entity), GetFullDirectoryPath(), FileName(entity.Id));
        }

        /// <summary>
        /// Every stored entity.
        /// </summary>
        public IEnumerable<T> GetAll()
        {
            var directory = GetFullDirectoryPath();
            return _fileService.EnumerateFileNames(directory)
                .Where(IsEntityFile)
                .Select(name => Deserialise(_fileService.ReadFromDisk(directory, name)))
                .Where(entity => entity != null)
                .ToList();
        }

        /// <summary>
        /// Every stored entity.
        /// </summary>
        public async Task<IEnumerable<T>> GetAllAsync()
        {
            var directory = GetFullDirectoryPath();
            var result = new List<T>();
            foreach (var name in (await _fileService.EnumerateFileNamesAsync(directory)).Where(IsEntityFile))
            {
                var entity = Deserialise(await _fileService.ReadFromDiskAsync(directory, name));
                if (entity != null)
                {
                    result.Add(entity);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the stored entity with the entity's id.
        /// </summary>
        public void Delete(IEntity entity)
        {
            _fileService.DeleteFromDisk(GetFullDirectoryPath(), FileName(entity.Id));
        }

        /// <summary>
        /// Removes the stored entity with the entity's id.
        /// </summary>
        public Task DeleteAsync(IEntity entity)
        {
            return _fileService.DeleteFromDiskAsync(GetFullDirectoryPath(), FileName(entity.Id));
        }

        /// <summary>
        /// Sets the mask; a derived service's name (less "EntityService") is appended.
        /// </summary>
        public void SetMask(string mask)
        {
            var name = GetType().Name.Split('`')[0];
            FolderMask = mask + (GetType().IsGenericType && GetType().GetGenericTypeDefinition() == typeof(EntityService<>) ? "" : name.Replace("EntityService", ""));
        }

        /// <summary>
        /// Replaces the whole folder name, with nothing appended.
        /// </summary>
        public void SetStorageFolder(string folder)
        {
            FolderMask = folder;
        }

        private static string FileName(Guid id)
        {
            return $"{id}.json";
        }

        private static bool IsEntityFile(string name)
        {
            return name.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
        }

        private T Deserialise(string json)
        {
            return string.IsNullOrEmpty(json) ? null : _serialiserService.Deserialise<T>(json);
        }
    }
}
