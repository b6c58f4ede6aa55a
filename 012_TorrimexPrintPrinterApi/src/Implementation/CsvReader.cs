/*
 * Reads a comma-delimited file into per-row dictionaries or raw row records using
 * DynamicDelimitedFileStream. GetData opens the file, and LoadDelimitedFile then asks
 * BuildInputModel to turn each record into a dictionary. GetSelectedRows rereads the file
 * separately and keeps only the records at the requested zero-based positions. Mapping failures
 * surface as ArgumentOutOfRangeException.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Melvetor.Squid.Lite.Files;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class CsvReader : ICsvReader
    {
        public IList<Dictionary<string, object>> GetData(string filePath, IEnumerable<string> lookupProperties)
        {
            try
            {
                FileInfo file = new FileInfo(filePath);
                using (FileStream fileStream = file.OpenRead())
                {
                    // Returning inside the using block is safe: the stream is still open while
                    // every row is read, and it is disposed after the list is built.
                    return LoadDelimitedFile(fileStream, lookupProperties);
                }
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Any non-IO failure, such as a missing lookup column or a duplicate header key,
                // is rewrapped with a user-facing message. The cause is kept as the inner
                // exception.
                throw new ArgumentOutOfRangeException("The CSV file can not be mapped to the Import Template. Modify template and try again.", ex);
            }
        }

        public IList<object> GetSelectedRows(IList<int> selectedRowIndexes, string filePath)
        {
            try
            {
                FileInfo file = new FileInfo(filePath);
                List<object> result = new List<object>();
                using (FileStream fileStream = file.OpenRead())
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    dynamic records = DynamicDelimitedFileStream.Load(streamReader, ',', false);
                    // The index starts at -1 and is incremented before the check, so the first
                    // record is row 0. For selectedRowIndexes {0, 2}, the first and third records
                    // are kept.
                    int rowIndex = -1;
                    foreach (dynamic record in records)
                    {
                        rowIndex += 1;
                        // List Contains is a linear scan for every record, so cost grows with file
                        // rows times selected indexes. IO errors here are also wrapped as
                        // ArgumentOutOfRangeException.
                        if (selectedRowIndexes.Contains(rowIndex))
                        {
                            result.Add(record);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new ArgumentOutOfRangeException("The CSV file can not be mapped to the Import Template. Modify template and try again.", ex);
            }
        }

        private IList<Dictionary<string, object>> LoadDelimitedFile(Stream stream, IEnumerable<string> lookupProperties)
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            using (StreamReader streamReader = new StreamReader(stream))
            {
                dynamic records = DynamicDelimitedFileStream.Load(streamReader, ',', false);
                foreach (dynamic record in records)
                {
                    var inputModel = BuildInputModel(record, lookupProperties);
                    result.Add(inputModel);
                }
            }
            return result;
        }

        private Dictionary<string, object> BuildInputModel(dynamic record, IEnumerable<string> lookupProperties)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (lookupProperties != null)
            {
                // Distinct prevents Dictionary.Add from throwing when the same lookup name is
                // requested twice. For example, {"Sku","Sku"} yields a single "Sku" entry.
                foreach (string lookupProperty in lookupProperties.Distinct())
                {
                    dynamic property = record[lookupProperty];
                    result.Add(lookupProperty, property);
                }
            }
            else
            {
                // When no lookup list is given, every header column is copied. A repeated header
                // name makes Add throw, and GetData reports that as a mapping failure.
                foreach (dynamic headerColumn in record.GetHeaderColumns())
                {
                    result.Add(headerColumn, record[headerColumn]);
                }
            }
            return result;
        }
    }
}
