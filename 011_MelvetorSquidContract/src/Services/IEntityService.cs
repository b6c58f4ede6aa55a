using Melvetor.Squid.Contract.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// Provides the base structure for an object that can be saved to disk.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public interface IEntityService<T>
		 where T : class, new()
	{
		/// <summary>
		/// The oder within the base directory path defiend in the IFileServiceConfig to save the files to. 
		/// Note: inheriting services will have their classnames combined with this one.  if EntityService 
		/// is saving a User entity.  the FolderMask would read "Users".  Implementing EntityService as
		/// OveridesEntityService would have a mask of "UsersOverrides".
		/// </summary>
		string FolderMask { get; }
		/// <summary>
		/// gets the base directory path defiend in the IFileServiceConfig with the folkder mask extended to it.
		/// in the above example the directory would be "{RootPath}\Users"
		/// </summary>
		/// <returns></returns>
		string GetFullDirectoryPath();

		/// <summary>
		/// Gets an individual json file stored to it's physical disk location.  the file will be stored as 
		/// "{Id}.json"
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		T Get(Guid id);
		/// <summary>
		/// Async way to get an individual json file stored to it's physical disk location.  the file will be stored as 
		/// "{Id}.json"
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		Task<T> GetAsync(Guid id);
		/// <summary>
		/// Saves an entity to it's physical disk location.  The file name is pulled from the entities Id property.
		/// </summary>
		/// <param name="entity"></param>
		void Set(IEntity entity);
		/// <summary>
		/// Async way to save an entity to it's physical disk location.  The file name is pulled from the entities Id property.
		/// </summary>
		/// <param name="entity"></param>
		Task SetAsync(IEntity entity);
		/// <summary>
		/// Returns all entities  in the storage folder
		/// </summary>
		/// <returns></returns>
		IEnumerable<T> GetAll();
		/// <summary>
		/// Async returns all entities  in the storage folder
		/// </summary>
		/// <returns></returns>
		Task<IEnumerable<T>> GetAllAsync();
		/// <summary>
		/// Deletes am entitie's physical disk file.  The file name is pulled from the entities Id property.
		/// </summary>
		/// <param name="entity"></param>
		void Delete(IEntity entity);
		/// <summary>
		/// Async method to delete an entities physical disk fle.  The file name is pulled from the entities Id property.
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		Task DeleteAsync(IEntity entity);
		/// <summary>
		/// Sets the folder mask -- see FOlderMask property
		/// </summary>
		/// <param name="mask"></param>
		void SetMask(string mask);
		/// <summary>
		/// Sets the folder name -- similar to FolderMask, but this method will replace the whole string rather than append.
		/// </summary>
		/// <param name="folder"></param>
		void SetStorageFolder(string folder);
	}
}
