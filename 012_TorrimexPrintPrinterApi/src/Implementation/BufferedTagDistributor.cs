/*
 * Hands out tag numbers from a fixed, non-empty list by index; an index at or beyond the list's
 * length throws ArgumentException, so three buffered tags serve counts 0, 1 and 2 only.
 */
using Torrimex.Print.PrinterApi.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class BufferedTagDistributor : ITagDistributor
    {
        private readonly IList<string> _bufferedTags;

        public BufferedTagDistributor(IList<string> bufferedTags)
        {
            _bufferedTags = bufferedTags;

            if (bufferedTags.Count == 0)
                throw new InvalidOperationException("Buffered List can not be empty");
        }

        /// <summary>
        /// Completes synchronously, since nothing in the body is awaited.
        /// </summary>
        public async Task<string> GetTagNumber(int currentTagCount)
        {
            if (currentTagCount < _bufferedTags.Count)
                return _bufferedTags[currentTagCount];
            else
                throw new ArgumentException("tag index out of range");
        }
    }
}
