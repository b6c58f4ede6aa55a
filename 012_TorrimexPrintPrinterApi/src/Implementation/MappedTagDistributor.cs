/*
 * Hands out one fixed tag number, given at construction, for every call, whatever count is passed.
 */
using Torrimex.Print.PrinterApi.Contract;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class MappedTagDistributor : ITagDistributor
    {
        private readonly string _tagNumber;
        public MappedTagDistributor(string tagNumber)
        {
            this._tagNumber = tagNumber;
        }
        public async Task<string> GetTagNumber(int currentTagCount = 0)
        {
            return this._tagNumber;
        }
    }
}
