/*
 * Hands out tag distributors and reserves tag numbers for a SKU through the tag reservation
 * repository. The reservation call goes through the retry helper with a 2000 ms backoff, and any
 * failure is logged and turned into a null result instead of an exception. The on-demand
 * distributor receives this factory itself together with the item query service, which gives it
 * access to the reservation method and the batch size.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Extensions;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class TagDistributorFactory : ITagDistributorFactory
    {
        private readonly ITagReservationRepo _tagReservationRepo;
        private readonly ILogService _logger;
        /// <summary>
        /// Copied from local configuration once in the constructor, so an existing instance keeps
        /// the value it started with.
        /// </summary>
        private int _batchSize;
        private readonly IItemQueryService _itemQueryService;

        public TagDistributorFactory(ITagReservationRepo tagReservationRepo, ILocalConfigService localConfigService,
            IItemQueryService itemQueryService, ILogService logger)
        {
            _tagReservationRepo = tagReservationRepo;
            _logger = logger;
            _batchSize = localConfigService.TagReservationBatchSize;
            _itemQueryService = itemQueryService;
        }

        public int BatchSize => _batchSize;

        /// <summary>
        /// Returns the reserved tag numbers on success; on an unsuccessful response or any
        /// exception it logs at Error level and returns null, so callers must check for null rather
        /// than catch.
        /// </summary>
        public async Task<IList<string>> GetTagNumberList(Guid skuId, int requestCount)
        {
            try
            {
                var response = await RepoExtensions.RequestWithRetryAsync(
                        () => _tagReservationRepo.ReserveTagsForSku(skuId, requestCount),
                        _logger,
                        $"Error reserving tags for Sku: {skuId}",
                        backoffDelayMs: 2000)
                    .ConfigureAwait(false);

                if (response.IsSuccess)
                    return response.ReturnValue.TagNumbers;

                throw response.Exception;
            }
            catch (Exception ex)
            {
                _logger.LogMessage("Error reserving tag numbers", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, ex);
                return null;
            }
        }

        public ITagDistributor CreateMappedTagDistributor(string tagNumber)
        {
            return new MappedTagDistributor(tagNumber);
        }

        public ITagDistributor CreateOnDemandTagDistributor(PrintModel printModel, Guid skuId, int jobSize)
        {
            return new OnDemandTagDistributor(_itemQueryService, printModel, skuId, this, jobSize);
        }

        public ITagDistributor CreateBufferedTagDistributor(IList<string> tagNumbers)
        {
            return new BufferedTagDistributor(tagNumbers);
        }
    }
}
