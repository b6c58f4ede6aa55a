/*
 * Reads CSV rows as name-to-value dictionaries and fetches chosen rows by index.
 */
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface ICsvReader
    {
        IList<Dictionary<string, object>> GetData(string filePath, IEnumerable<string> lookupProperties);

        IList<object> GetSelectedRows(IList<int> selectedRows, string filePath);
    }
}
