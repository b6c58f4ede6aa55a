/*
 * Persists printed tags to a local SQLite cache and keeps a separate dead-letter database, both
 * files created in the configured printed-tag cache folder. Every public method wraps its database
 * call in a shared lock and swallows exceptions, reporting failure as false or an empty list
 * instead of throwing. CachedPrintedTag is the stored row: its print model is kept as JSON text in
 * ModelBlobbed, alongside the tag number and the batch label count.
 */
using Newtonsoft.Json;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Services;
using System.Collections.Generic;
using System.IO;
using SQLiteNetExtensions.Attributes;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class TagPrintedPersistedMessageService : ITagPrintedPersistedMessageService
    {
        private readonly ISqLiteDbRepositoryService<CachedPrintedTag> _printedTagRepositoryService;
        private readonly ISqLiteDbRepositoryService<CachedPrintedTag> _deadLetterPrintedTagRepoService;
        /// <summary>
        /// One lock guards both databases, so at most one insert, read or delete runs at a time
        /// across the live cache and the dead-letter store of this instance.
        /// </summary>
        private readonly object _dbLock = new object();

        public TagPrintedPersistedMessageService(ILocalConfigService configService)
        {
            var printedTagCacheFolderPath = configService.PrintedTagCacheFolderPath;

            // The folder must exist before the SQLite files are opened inside it.
            if (!Directory.Exists(printedTagCacheFolderPath))
                Directory.CreateDirectory(printedTagCacheFolderPath);

            _printedTagRepositoryService =
                new SqLiteDbRepositoryService<CachedPrintedTag>(
                    Path.Combine(printedTagCacheFolderPath, "PrintedTagCache.db"));

            _deadLetterPrintedTagRepoService = new SqLiteDbRepositoryService<CachedPrintedTag>(Path.Combine(
                printedTagCacheFolderPath, "DeadLetterPrintedTags.db"));
        }

        public bool TryAddPrintedTag(PrintModel model, string tagNumber)
        {
            try
            {
                var cachedTag = new CachedPrintedTag(model, tagNumber);
                lock (_dbLock)
                {
                    _printedTagRepositoryService.InsertCacheRecord(cachedTag);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool TryAddDeadLetterTag(CachedPrintedTag cachedTag)
        {
            try
            {
                lock (_dbLock)
                {
                    _deadLetterPrintedTagRepoService.InsertCacheRecord(cachedTag);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<CachedPrintedTag> GetAllCachedPrintedTags()
        {
            try
            {
                lock (_dbLock)
                {
                    return _printedTagRepositoryService
                        .ToListWithChildren(orderExpr: x => x.Id);
                }
            }
            catch
            {
                return new List<CachedPrintedTag>();
            }
        }

        public bool TryDeleteCachedPrintedTag(CachedPrintedTag cachedTag)
        {
            try
            {
                lock (_dbLock)
                {
                    // True only when at least one row was removed, so deleting a tag that is not
                    // in the cache returns false.
                    return _printedTagRepositoryService.DeleteCacheRecord(cachedTag) > 0;
                }
            }
            catch
            {
                return false;
            }
        }
    }

    public class CachedPrintedTag : SqLiteDbEntity
    {
        /// <summary>
        /// The TextBlob attribute ties this property to ModelBlobbed, which holds the model's JSON
        /// text in the database.
        /// </summary>
        [TextBlob(nameof(ModelBlobbed))] public PrintModel Model { get; set; }

        public string ModelBlobbed { get; set; }

        public string TagNumber { get; set; }
        public int BatchNumber { get; set; }

        public CachedPrintedTag()
        {
        }

        /// <summary>
        /// Fills the JSON text directly as well as the Model property and copies the model's
        /// PrintBatchLabelCount into BatchNumber; a null model throws here, which TryAddPrintedTag
        /// turns into false.
        /// </summary>
        public CachedPrintedTag(PrintModel model, string tagNumber)
        {
            Model = model;
            TagNumber = tagNumber;
            BatchNumber = model.PrintBatchLabelCount;
            ModelBlobbed = JsonConvert.SerializeObject(model);
        }
    }
}
