using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;

namespace Melvetor.Squid.Services
{
    /// <summary>
    /// Reads and writes text files under a root folder; a rooted directory path is used as it is.
    /// </summary>
    public class FileService : IFileService
    {
        /// <summary>
        /// The folder relative directory paths are taken from.
        /// </summary>
        public string RootPath { get; }

        public FileService(string rootPath)
        {
            RootPath = rootPath;
        }

        /// <summary>
        /// Writes the text to the file, creating its directory and replacing the file.
        /// </summary>
        public void WriteToDisk(string data, string directoryPath, string filename)
        {
            Directory.CreateDirectory(GetDirectory(directoryPath));
            File.WriteAllText(GetFile(directoryPath, filename), data);
        }

        /// <summary>
        /// Writes the text to the file, creating its directory and replacing the file.
        /// </summary>
        public async Task WriteToDiskAsync(string data, string directoryPath, string filename)
        {
            Directory.CreateDirectory(GetDirectory(directoryPath));
            using (var writer = new StreamWriter(GetFile(directoryPath, filename), false))
            {
                await writer.WriteAsync(data);
            }
        }

        /// <summary>
        /// The file's text, or null when there is no such file.
        /// </summary>
        public string ReadFromDisk(string directoryPath, string filename)
        {
            var file = GetFile(directoryPath, filename);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        /// <summary>
        /// The file's text, or null when there is no such file.
        /// </summary>
        public async Task<string> ReadFromDiskAsync(string directoryPath, string filename)
        {
            var file = GetFile(directoryPath, filename);
            if (!File.Exists(file))
            {
                return null;
            }

            using (var reader = new StreamReader(file))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// The names (without folder) of the files in the directory; none when it does not exist.
        /// </summary>
        public IEnumerable<string> EnumerateFileNames(string directoryPath)
        {
            var directory = GetDirectory(directoryPath);
            return Directory.Exists(directory) ? Directory.EnumerateFiles(directory).Select(Path.GetFileName).ToList() : new List<string>();
        }

        /// <summary>
        /// The names (without folder) of the files in the directory; none when it does not exist.
        /// </summary>
        public Task<IEnumerable<string>> EnumerateFileNamesAsync(string directoryPath)
        {
            return Task.Run(() => EnumerateFileNames(directoryPath));
        }

        /// <summary>
        /// Deletes the file if it exists.
        /// </summary>
        public void DeleteFromDisk(string directoryPath, string filename)
        {
            File.Delete(GetFile(directoryPath, filename));
        }

        /// <summary>
        /// Deletes the file if it exists.
        /// </summary>
        public Task DeleteFromDiskAsync(string directoryPath, string filename)
        {
            return Task.Run(() => DeleteFromDisk(directoryPath, filename));
        }

        private string GetDirectory(string directoryPath)
        {
            return Path.Combine(RootPath, directoryPath ?? "");
        }

        private string GetFile(string directoryPath, string filename)
        {
            return Path.Combine(GetDirectory(directoryPath), filename);
        }
    }
}
