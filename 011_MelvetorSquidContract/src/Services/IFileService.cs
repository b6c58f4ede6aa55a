using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// The base service used to read/write physical files.
	/// </summary>
	public interface IFileService
	{
		/// <summary>
		/// The base physical location all files will be stored unless otherwise overriden with an absolute path
		/// </summary>
		string RootPath { get; }
		/// <summary>
		/// Writes data to disk
		/// </summary>
		/// <param name="data"></param>
		/// <param name="directoryPath"></param>
		/// <param name="filename"></param>
		void WriteToDisk(string data, string directoryPath, string filename);
		/// <summary>
		/// Async method to write data to disk
		/// </summary>
		/// <param name="data"></param>
		/// <param name="directoryPath"></param>
		/// <param name="filename"></param>
		Task WriteToDiskAsync(string data, string directoryPath, string filename);
		/// <summary>
		/// reads a disk file to string
		/// </summary>
		/// <param name="directoryPath"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		string ReadFromDisk(string directoryPath, string filename);
		/// <summary>
		/// async reads a disk file to string
		/// </summary>
		/// <param name="directoryPath"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		Task<string> ReadFromDiskAsync(string directoryPath, string filename);
		/// <summary>
		/// get's all the files names within a directory
		/// </summary>
		/// <param name="directoryPath"></param>
		/// <returns></returns>
		IEnumerable<string> EnumerateFileNames(string directoryPath);
		/// <summary>
		/// async get's all the files names wtihin a directory
		/// </summary>
		/// <param name="directoryPath"></param>
		/// <returns></returns>
		Task<IEnumerable<string>> EnumerateFileNamesAsync(string directoryPath);
		/// <summary>
		/// deletes a file from disk
		/// </summary>
		/// <param name="directoryPath"></param>
		/// <param name="filename"></param>
		void DeleteFromDisk(string directoryPath, string filename);
		/// <summary>
		/// async deletes a file from disk
		/// </summary>
		/// <param name="directoryPath"></param>
		/// <param name="filename"></param>
		Task DeleteFromDiskAsync(string directoryPath, string filename);
	}
}
