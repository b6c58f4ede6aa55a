/*
 * Saves an HTTP response body to a file on disk. The path is resolved to a full path, an existing
 * file is rejected unless overwriting is allowed, and the stream is closed whether the copy
 * succeeds or fails.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo
{
    public static class HttpContentExtensions
    {
        public static async Task<bool> ReadAsFileAsync
            (this HttpContent content, string filename, bool overwrite)
        {
            string pathname = Path.GetFullPath(filename);

            if (!overwrite && File.Exists(filename))
            {
                throw new System.InvalidOperationException(string.Format("File {0} already exists.", pathname));
            }

            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(pathname, FileMode.Create, FileAccess.Write, FileShare.None);
                await content.CopyToAsync(fileStream).ContinueWith(
                    (copyTask) =>
                    {
                        // The stream is closed before GetResult rethrows any copy failure, so the
                        // file is released on both outcomes.
                        fileStream.Dispose();
                        copyTask.GetAwaiter().GetResult();
                    });

                return true;
            }
            catch
            {
                // The stream is null when the FileStream constructor itself threw.
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
                throw;
            }
        }
    }
}
