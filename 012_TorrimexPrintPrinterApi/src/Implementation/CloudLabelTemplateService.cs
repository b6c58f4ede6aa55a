/*
 * Keeps a local folder of label template files and a SQLite cache table in step with a cloud
 * catalogue, using a catalogue hash stored in settings to skip work when nothing has changed. A
 * sync reads the first settings record and requests the catalogue with that hash. It then deletes
 * files and cache rows for templates no longer listed, downloads each listed template and inserts
 * or updates its cache row. The new hash is written back only when every template with a URL has a
 * row stamped with it. File deletes and overwrites retry on IOException so files locked for a
 * moment by another process do not fail the run.
 */
namespace Torrimex.Print.PrinterApi.Implementation
{
    using Torrimex.Client.Contract.Repo;
    using Torrimex.Client.Extensions;
    using Torrimex.Print.PrinterApi.Contract;
    using Torrimex.Print.PrinterApi.Model;
    using Torrimex.Printer.State.Contract;
    using Melvetor.Squid.Contract.Enums;
    using Melvetor.Squid.Contract.Services;
    using Melvetor.Squid.Logging.Contract;
    using Melvetor.Squid.Services;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web;

    public class CloudLabelTemplateService : ICloudLabelTemplateService
    {
        /// <summary>
        /// The same string must be used when the named client is registered with the factory for
        /// that client's configuration to apply to _httpClient.
        /// </summary>
        public const string HttpClientName = "CloudLabelTemplate";

        /// <summary>
        /// Shared by both file-wait helpers: a delay follows every failed try, including the last,
        /// so a file that stays locked costs about 5 × 1000 ms = 5 s before the helper gives up.
        /// </summary>
        private const int FileRetryCount = 5;
        private const int FileRetryDelayMs = 1000;

        private readonly HttpClient _httpClient;
        private readonly ILogService _logService;
        private readonly ILabelTemplateRepo _labelTemplateRepo;
        private readonly IStateMachine<TorrimexSetting> _mainSettings;
        private readonly ILocalConfigService _localConfigService;
        private readonly ISqLiteDbRepositoryService<CloudLabelTemplateCache> _templateCache;

        /// <summary>
        /// Builds the SQLite cache at CloudTemplateCachePath and chains to the protected
        /// constructor, which lets a caller supply its own cache instead.
        /// </summary>
        public CloudLabelTemplateService(
            ILogService logServiceRepo,
            ILabelTemplateRepo labelTemplateRepo,
            IStateMachine<TorrimexSetting> mainSettings,
            ILocalConfigService localConfigService,
            IHttpClientFactory httpClientFactory)
            : this(logServiceRepo, labelTemplateRepo, mainSettings, localConfigService,
                 new SqLiteDbRepositoryService<CloudLabelTemplateCache>(localConfigService.CloudTemplateCachePath),
                 httpClientFactory)
        {
        }

        protected CloudLabelTemplateService(
            ILogService logServiceRepo,
            ILabelTemplateRepo labelTemplateRepo,
            IStateMachine<TorrimexSetting> mainSettings,
            ILocalConfigService localConfigService,
            ISqLiteDbRepositoryService<CloudLabelTemplateCache> templateCache,
            IHttpClientFactory httpClientFactory)
        {
            _logService = logServiceRepo;
            _labelTemplateRepo = labelTemplateRepo;
            _mainSettings = mainSettings;
            _localConfigService = localConfigService;
            _templateCache = templateCache;
            _httpClient = httpClientFactory.CreateClient(HttpClientName);
        }

        /// <summary>
        /// Any exception escaping the internal sync is logged and turned into false, so callers
        /// only ever get a bool.
        /// </summary>
        public async Task<bool> SyncLabelTemplateCatalogueAsync()
        {
            try
            {
                return await SyncLabelTemplateCatalogueInternalAsync();
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"SyncLabelTemplateCatalogueAsync failed unexpectedly.", ErrorLevel.Error, ex);
                return false;
            }
        }

        private async Task<bool> SyncLabelTemplateCatalogueInternalAsync()
        {
            _logService.LogMessage($"Label template catalogue sync started.");

            EnsureTemplateDirectoryExists();

            IList<TorrimexSetting> settingsCollection = await _mainSettings.GetStateCollectionAsync();
            // Only the first settings record is used. Its hash is changed on this same object
            // later, and the whole collection is written back.
            TorrimexSetting? settings = settingsCollection.FirstOrDefault();

            if (settings == null)
            {
                _logService.LogMessage("No settings found. Cannot sync label templates.", ErrorLevel.Error);
                return false;
            }

            // When settings hold no hash yet, Guid.Empty formatted without hyphens is sent in its
            // place.
            var hash = settings.CloudTemplateHash ?? Guid.Empty.ToString("N");
            _logService.LogMessage($"Requesting label template catalogue (hash: {hash}).");

            var cloudTemplateCatalogue = await RepoExtensions
                .RequestWithRetryAsync(() => _labelTemplateRepo.GetLabelTemplateCatalogue(hash), _logService, "Failed to get label template catalogue.")
                .ConfigureAwait(false);

            // A failed catalogue request ends the sync with false, and the stored hash stays
            // unchanged.
            if (!cloudTemplateCatalogue.IsSuccess)
            {
                return false;
            }

            var catalogueDto =cloudTemplateCatalogue.ReturnValue;


            // A null hash, or one equal to the hash sent, means there is nothing to apply. For
            // example, if "abc" is sent and "abc" comes back, this returns true without touching
            // files or the cache.
            if (catalogueDto.CatalogueHash == null || catalogueDto.CatalogueHash == hash)
            {
                _logService.LogMessage($"Template Catalogue already updated.");
                return true;
            }

            var templates = catalogueDto?.LabelTemplates ?? new List<Torrimex.Client.Model.Dto.LabelTemplates.LabelTemplateDetailDto>();
            _logService.LogMessage($"Catalogue received. {templates.Count} template(s) in catalogue.");

            // The cache is read once here. Both deletion and upsert work from this snapshot, and
            // updates change these same row objects.
            var existingCache = _templateCache.ToListWithChildren();
            var currentTemplateIds = templates.Select(t => t.Id).ToHashSet();

            await DeleteRemovedTemplatesAsync(existingCache, currentTemplateIds).ConfigureAwait(false);
            foreach (var template in templates)
            {
                await SyncTemplateAsync(template, existingCache, catalogueDto.CatalogueHash).ConfigureAwait(false);
            }

            // Re-reads the cache to verify the run. Say the catalogue holds A, which has a URL,
            // and B, which has none. Success needs only A's row to carry the new hash. If A's
            // download failed, A's row keeps its old hash or does not exist, so this returns false
            // and the old hash is sent again next time.
            var syncedCache = _templateCache.ToListWithChildren();
            var syncComplete = templates
                .Where(t => !string.IsNullOrWhiteSpace(t.LabelTemplateUrl))
                .All(t => syncedCache.Any(c => c.TemplateId == t.Id && c.CatalogueHash == catalogueDto.CatalogueHash));
            if (!syncComplete)
            {
                _logService.LogMessage("Label template catalogue sync incomplete. Hash not updated.", ErrorLevel.Warn);
                return false;
            }

            // This is the only place the hash is persisted, so a partial sync never records the
            // new catalogue as applied.
            settings.CloudTemplateHash = catalogueDto.CatalogueHash;
            await _mainSettings.SetStateCollection(settingsCollection).ConfigureAwait(false);

            _logService.LogMessage("Label template catalogue sync completed. Hash updated to: " + catalogueDto.CatalogueHash);
            return true;
        }

        /// <summary>
        /// For each cached row whose TemplateId is missing from the catalogue, it deletes the
        /// template file, then the thumbnail, then the row. A missing file is skipped without
        /// error. If either file is still locked after retries, the loop moves on and the row is
        /// kept.
        /// </summary>
        private async Task DeleteRemovedTemplatesAsync(
            IList<CloudLabelTemplateCache> existingCache,
            ISet<Guid> currentTemplateIds)
        {
            foreach (var cached in existingCache)
            {
                if (!currentTemplateIds.Contains(cached.TemplateId))
                {
                    var labelPath = Path.Combine(_localConfigService.CloudTemplatesFolderPath, cached.OriginalFilename);
                    _logService.LogMessage($"Removing label template '{cached.TemplateName}' ({cached.TemplateId}): {labelPath}");

                    if (File.Exists(labelPath) && !await WaitForFileAndDeleteAsync(labelPath).ConfigureAwait(false))
                    {
                        _logService.LogMessage($"Could not delete label template file '{labelPath}' - file still in use after retries. Skipping.", ErrorLevel.Error);
                        continue;
                    }

                    // The thumbnail shares the template's base name with a .jpg extension. For
                    // example, "Shelf.lfpt" maps to "Shelf.jpg" in the thumbnails folder.
                    var thumbnailPath = Path.Combine(
                        _localConfigService.CloudTemplateThumbnailsFolderPath,
                        Path.GetFileNameWithoutExtension(cached.OriginalFilename) + ".jpg");
                    _logService.LogMessage("Removing label template '" + cached.TemplateName + "' thumbnail: " + thumbnailPath);
                    if (File.Exists(thumbnailPath) && !await WaitForFileAndDeleteAsync(thumbnailPath).ConfigureAwait(false))
                    {
                        _logService.LogMessage($"Could not delete label template thumbnail file '{thumbnailPath}' - file still in use after retries. Skipping.", ErrorLevel.Error);
                        continue;
                    }

                    _templateCache.DeleteCacheRecord(cached);
                    _logService.LogMessage("Label template '" + cached.TemplateName + "' removed.");
                }
            }
        }

        /// <summary>
        /// The cache row is touched only after a successful download. A failed or skipped template
        /// therefore keeps its old row and hash, and the completeness check in the caller notices
        /// this.
        /// </summary>
        private async Task SyncTemplateAsync(
            Torrimex.Client.Model.Dto.LabelTemplates.LabelTemplateDetailDto template,
            IList<CloudLabelTemplateCache> existingCache,
            string catalogueHash)
        {
            if (string.IsNullOrWhiteSpace(template.LabelTemplateUrl))
            {
                _logService.LogMessage($"Template '{template.Name}' ({template.Id}) has no URL, skipping.", ErrorLevel.Warn);
                return;
            }


            
            // The name is chosen in this order: FriendlyName used as given, then the name parsed
            // from the URL, then "{Id}.lfpt". With no friendly name and a URL ending in
            // "/t/abc.lfpt", the file is "abc.lfpt".
            string filename = string.IsNullOrWhiteSpace(template.FriendlyName)
                ? GetFileNameFromUrl(template.LabelTemplateUrl) ?? $"{template.Id}.lfpt"
                : template.FriendlyName;

            var downloaded = await DownloadTemplateAsync(template, filename).ConfigureAwait(false);
            if (!downloaded)
            {
                _logService.LogMessage($"Template '{template.Name}' ({template.Id}) download failed, skipping cache update.", ErrorLevel.Warn);
                return;
            }

            await UpsertCacheRecordAsync(template,filename, existingCache, catalogueHash).ConfigureAwait(false);
        }

        /// <summary>
        /// Rows are matched by TemplateId in the snapshot. A new template gets a fresh row already
        /// stamped with catalogueHash. An existing row is overwritten field by field.
        /// </summary>
        private async Task UpsertCacheRecordAsync(
    Torrimex.Client.Model.Dto.LabelTemplates.LabelTemplateDetailDto template,
    string filename,
    IList<CloudLabelTemplateCache> existingCache,
    string catalogueHash)
        {
            var cached = existingCache.FirstOrDefault(c => c.TemplateId == template.Id);

            if (cached == null)
            {
                cached = new CloudLabelTemplateCache
                {
                    TemplateId = template.Id,
                    TemplateName = template.Name,
                    OriginalFilename = filename,
                    LocalFilename = filename,
                    CatalogueHash = catalogueHash
                };
                _templateCache.InsertCacheRecordWithChildren(cached);
                _logService.LogMessage($"Cache record added for template '{template.Name}' ({template.Id}).");
            }
            else
            {
                // The comparison ignores case, so "Label.lfpt" and "label.LFPT" count as the same
                // file and nothing is deleted. If the old file cannot be deleted, this is only
                // logged, and the row still moves to the new name.
                if (!string.Equals(cached.OriginalFilename, filename, StringComparison.OrdinalIgnoreCase))
                {
                    var oldPath = Path.Combine(_localConfigService.CloudTemplatesFolderPath, cached.OriginalFilename);
                    _logService.LogMessage($"Filename changed for template '{template.Name}': '{cached.OriginalFilename}' -> '{filename}'. Removing old file.");
                    if (File.Exists(oldPath) && !await WaitForFileAndDeleteAsync(oldPath).ConfigureAwait(false))
                    {
                        _logService.LogMessage($"Could not delete old file '{oldPath}' - still in use after retries.", ErrorLevel.Error);
                    }
                }

                cached.TemplateName = template.Name;
                cached.OriginalFilename = filename;
                cached.LocalFilename = filename;
                cached.CatalogueHash = catalogueHash;
                // Set only on update; inserted rows do not assign ModifiedDate here.
                cached.ModifiedDate = DateTime.UtcNow;
                _templateCache.UpdateCacheRecordWithChildren(cached);
                _logService.LogMessage($"Cache record updated for template '{template.Name}' ({template.Id}).");
            }
        }

        /// <summary>
        /// Fetches the URL first; a non-success status throws from EnsureSuccessStatusCode. If the
        /// target exists, it waits for the file to be released but writes either way.
        /// FileMode.Create replaces the contents, and FileShare.None keeps others out during the
        /// copy. Any exception, including a locked file at open, is logged as Fatal and returns
        /// false.
        /// </summary>
        private async Task<bool> DownloadTemplateAsync(
            Torrimex.Client.Model.Dto.LabelTemplates.LabelTemplateDetailDto template,
            string fileName)
        {
            try
            {
                var destPath = Path.Combine(_localConfigService.CloudTemplatesFolderPath, fileName);

                _logService.LogMessage($"Downloading template '{template.Name}' ({template.Id}), Filename: '{fileName}'.");

                using (var response = await _httpClient.GetAsync(template.LabelTemplateUrl).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();


                    if (File.Exists(destPath))
                    {
                        _logService.LogMessage($"File '{fileName}' already exists, waiting for release before overwrite.");
                        var released = await WaitForFileReleasedAsync(destPath).ConfigureAwait(false);
                        if (!released)
                        {
                            _logService.LogMessage($"File '{fileName}' was not fully released before overwrite — proceeding anyway.", ErrorLevel.Warn);
                        }
                    }

                    using (var fileStream = new FileStream(destPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await response.Content.CopyToAsync(fileStream).ConfigureAwait(false);
                    }
                }

                _logService.LogMessage("Template '" + template.Name + "' downloaded successfully to '" + destPath + "'.");
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"Failed to download template '{template.Name}' ({template.Id}).", ErrorLevel.Fatal, ex);
                return false;
            }
        }

        private void EnsureTemplateDirectoryExists()
        {
            if (!Directory.Exists(_localConfigService.CloudTemplatesFolderPath))
            {
                Directory.CreateDirectory(_localConfigService.CloudTemplatesFolderPath);
            }
        }

        /// <summary>
        /// Only IOException is retried; any other exception from File.Delete propagates to the
        /// caller. With retries set to 0, it returns false without trying.
        /// </summary>
        private async Task<bool> WaitForFileAndDeleteAsync(string path, int retries = FileRetryCount, int delayMs = FileRetryDelayMs)
        {
            for (int i = 0; i < retries; i++)
            {
                try
                {
                    File.Delete(path);
                    return true;
                }
                catch (IOException)
                {
                    await Task.Delay(delayMs).ConfigureAwait(false);
                }
            }

            return false;
        }

        /// <summary>
        /// Probes by opening the file for ReadWrite with FileShare.None. The handle is closed at
        /// once by the using declaration, so success only means no other handle was open at that
        /// moment.
        /// </summary>
        private async Task<bool> WaitForFileReleasedAsync(string path, int retries = FileRetryCount, int delayMs = FileRetryDelayMs)
        {
            for (int i = 0; i < retries; i++)
            {
                try
                {
                    using var fs = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    return true;
                }
                catch (IOException)
                {
                    await Task.Delay(delayMs).ConfigureAwait(false);
                }
            }

            return false;
        }


        /// <summary>
        /// A relative or malformed URL makes the Uri constructor throw, and nothing in this method
        /// catches it.
        /// </summary>
        internal string? GetFileNameFromUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return null;

            var uri = new Uri(url);
            var query = HttpUtility.ParseQueryString(uri.Query);

            // Check the rscd parameter
            var rscd = query["rscd"];
            if (!string.IsNullOrWhiteSpace(rscd))
            {
                // The rscd value is read as a Content-Disposition style string that
                // ParseQueryString has already decoded. For example, `attachment;
                // filename="Pallet.lfpt"` splits into parts[1] = `"Pallet.lfpt"`. Cutting at ';'
                // and trimming spaces and quotes then gives Pallet.lfpt.
                var parts = rscd.Split(new[] { "filename=" }, StringSplitOptions.None);
                if (parts.Length > 1)
                {
                    var filename = parts[1].Split(';')[0].Trim().Trim('"').Trim();
                    if (!string.IsNullOrWhiteSpace(filename))
                        return filename;
                }
            }

            // Fall back to last URL segment
            var lastSegment = uri.Segments.LastOrDefault()?.Trim('/');
            if (!string.IsNullOrWhiteSpace(lastSegment))
                return lastSegment;

            return null;
        }
    }
}
