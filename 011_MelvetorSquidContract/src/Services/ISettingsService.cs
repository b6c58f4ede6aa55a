using System;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Model;

namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// The user configurable module settings.  the module settings will be saved as FolderMask.json.  The mo9st basic
	/// configuration will result in a structure of {RootPath}/SettingsOverrides/SquidService.Settings.json".
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public interface ISettingsService<T>
		  where T : class, IEntity, new()
	{
		/// <summary>
		/// gets the user configurable module settings
		/// </summary>
		/// <returns></returns>
		T GetSettings();
		/// <summary>
		/// gets the user configurable module settings asynchronously
		/// </summary>
		/// <returns></returns>
		Task<T> GetSettingsAsync();
		/// <summary>
		/// saves the user configurable settings to disk.
		/// </summary>
		/// <param name="settings"></param>
		void SetSettings(T settings);
		/// <summary>
		/// saves the user configurable settings to disk asynchronously.
		/// </summary>
		/// <param name="settings"></param>
		Task SetSettingsAsync(T settings);
		/// <summary>
		/// the folder structure appended to the services base storage folder that holds the configurable settings for the module.
		/// for instance:  would return "Settings".  Allowed to include slashes such as "Settings\Output\PrinterOutput".  It would then be
		/// stored in the base RootDirectory as "{RootDirectory}\Settings" or "{RootDirectory}\Settings\Output\PrinterOutput" respectively.
		/// </summary>
		string FolderMask { get; }
		/// <summary>
		/// changes the FolderMask property. defaults to "Settings" if not set differently.
		/// </summary>
		/// <param name="mask"></param>
		void SetFolderMask(string mask);
		/// <summary>
		/// gets the full path of the services settings directory
		/// </summary>
		/// <returns></returns>
		string GetFullDirectoryPath();
		/// <summary>
		/// the last Utc Date and Time that the settings file was updated on the local disk
		/// </summary>
		DateTime LastUpdatedUtc { get; }
	}
}
