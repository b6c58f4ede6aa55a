/*
 * Reads a whole file from a physical path, either as text through a StreamReader or as raw bytes
 * encoded to Base64. Each call opens the file with FileMode.Open, so a missing file throws
 * FileNotFoundException, and disposes the stream before returning.
 */
using System;
using System.IO;

namespace Navigator.SharedKernel.GlobalHelpers
{
    public class FileHelper
    {
        public static string ReadFromFile(string physicalFilePath)
        {
            string script = "";
            using (FileStream fs = new FileStream(physicalFilePath, FileMode.Open))
            {
                // StreamReader detects the encoding from a byte order mark and otherwise reads
                // UTF-8.
                using (TextReader tr = new StreamReader(fs))
                {
                    script = tr.ReadToEnd();
                }
            }
            return script;
        }

        public static string LoadBase64ContentFromFile(string physicalFilePath)
        {
            string str = "";
            using (FileStream fs = new FileStream(physicalFilePath, FileMode.Open))
            {
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, (int)fs.Length);
                str = Convert.ToBase64String(bytes);
            }
            return str;
        }
    }
}
