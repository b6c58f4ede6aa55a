/*
 * Hands out tag numbers for one SKU. If the item query service finds an already printed item, its
 * tag is reused; otherwise a tag is drawn from batches reserved through the tag distributor
 * factory. A one-slot semaphore serializes calls, so the batch list, its index and the retrieved
 * count change under one caller at a time. Batch requests are trimmed to the tags still expected
 * for the job, and drop to one tag per request once that count is used up.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class OnDemandTagDistributor : ITagDistributor
    {
        private readonly Guid skuId;
        private readonly ITagDistributorFactory _tagDistributorFactory;
        private readonly int _expectedJobSize;
        private int _retrievedTagCount;
        private int _batchSize;
        private SemaphoreSlim _semaphore;
        private readonly IItemQueryService _itemQueryService;
        private readonly PrintModel _printModel;
        private IList<string> _tagNumbers = new List<string>();
        private int _relativeIndex = -1;

        /// <summary>
        /// A job size of zero or less is treated as 1, and the batch size never starts above the
        /// job size. For example, job size 4 with a factory batch of 10 gives batches of 4.
        /// </summary>
        public OnDemandTagDistributor(IItemQueryService itemQueryService, PrintModel printModel,  Guid skuId, ITagDistributorFactory tagDistributorFactory, int jobSize)
        {   
            this.skuId = skuId;
            this._tagDistributorFactory = tagDistributorFactory;
            this._expectedJobSize = jobSize;
            this._batchSize = tagDistributorFactory.BatchSize;
            this._itemQueryService = itemQueryService;
            this._printModel = printModel;

            if (_expectedJobSize <= 0)
            {
                _expectedJobSize = 1;
            }

            if (_expectedJobSize < _batchSize)
            {
                _batchSize = _expectedJobSize;
            }

            this._semaphore = new SemaphoreSlim(1, 1);
        }
        public async Task<string> GetTagNumber(int currentTagCount = 0)
        {
            // Released in finally, including when the item query throws; that exception propagates
            // to the caller.
            await this._semaphore.WaitAsync();
            string tagNumber = null;
            try
            {

            // A tag found here is returned without advancing the batch index, so it does not
            // consume a reserved tag.
            var previouslyPrintedItemsDto = await _itemQueryService.GetSingleItemSummaryAsync(this._printModel).ConfigureAwait(false);

            if (previouslyPrintedItemsDto != null)
            {
                tagNumber = previouslyPrintedItemsDto.TagNumber;
            }

            if (string.IsNullOrEmpty(tagNumber))
            {
                try
                {
                    // The index starts at -1, so the first call lands on 0 and triggers the first
                    // fetch.
                    _relativeIndex++;

                    if (_relativeIndex >= _batchSize)
                    {
                        _relativeIndex = 0;
                        _tagNumbers = new List<string>();
                    }

                    if (_relativeIndex == 0 || _tagNumbers.Count == 0 || _tagNumbers.Count < _relativeIndex)
                    {
                        // Example with job size 25 and batch 10: calls 1, 11 and 21 fetch. The
                        // third fetch requests only 5, because 20 were already retrieved, and the
                        // batch size then stays at 5.
                        var remainingTags = _expectedJobSize - _retrievedTagCount;

                        if (remainingTags < _batchSize)
                        {
                            _batchSize = remainingTags > 0 ? remainingTags : 1;
                        }

                        var newTagNumbers = await _tagDistributorFactory
                            .GetTagNumberList(this.skuId, _batchSize);

                        _retrievedTagCount += newTagNumbers.Count;
                        _tagNumbers = newTagNumbers;
                        _relativeIndex = 0;
                    }

                    if (_tagNumbers.Count > _relativeIndex)
                    {
                        tagNumber = _tagNumbers[_relativeIndex];
                    }
                    else
                    {
                        tagNumber = null;
                    }
                }
                catch
                {

                }
            }

            }
            finally
            {
                this._semaphore.Release();
            }
            return tagNumber;
        }
    }
}
