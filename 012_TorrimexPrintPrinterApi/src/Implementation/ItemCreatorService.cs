/*
 * Creates or updates items in the remote item store from a print job, either one item at a time or
 * as a bulk file import. CreateSingleItemAsync reads the setting state and the label-template
 * property mapping state and resolves the mapped values. It then asks the item query service for a
 * matching item and routes to UpdateItem or CreateItem. Those send their DTOs through
 * RequestWithRetryAsync and, on failure, store the cause in a shared field that callers read with
 * GetLastException after a null result. BulkCreateItemsAsync turns tag batches into file-upload
 * entities and imports them in chunks, while the printer place detail is cached in another
 * instance field with no locking.
 */
namespace Torrimex.Print.PrinterApi.Implementation
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Contract;
    using Model;
    using Printer.State.Contract;
    using Melvetor.Squid.Logging.Contract;
    using Constants;
    using Torrimex.Client.Contract.Repo;
    using Torrimex.Client.Model.Dto.InboundIntegrations;
    using Torrimex.Client.Model.Dto.Items;
    using Torrimex.Client.Model.Dto.Tags;
    using Torrimex.Client.Model.Enums;
    using Torrimex.Client.Exceptions;
    using Navigator.SharedKernel.GlobalHelpers;
    using Torrimex.Client.Extensions;

    public class ItemCreatorService : IItemCreatorService
    {
        private readonly IItemRepo _itemRepo;
        private readonly IStateMachine<TorrimexSetting> _torrimexSettingState;
        /// <summary>
        /// Failure from the most recent single-item call. It is reset to null at the start of
        /// CreateSingleItemAsync and BulkCreateItemsAsync and is set only by the create and update
        /// paths, so it means something only right after a single-item call returned null.
        /// </summary>
        private WebRepoException _lastException;
        private readonly ILogService _logService;
        private readonly IPlaceRepo _placeRepo;
        private readonly IFileImportRepo _fileImportRepo;
        private readonly IStateMachine<LabelTemplatePropertyMappingConfig> _propertyMappingState;
        private readonly IAdvancedSearchRepo _advancedSearchRepo;

        private readonly IQueryDefinitionService _queryDefinitionService;
        /// <summary>
        /// Upper bound on the number of entities sent in one ImportItems request; it is passed to
        /// ChunkBy as the batch size.
        /// </summary>
        private const int MaxBulkImportChunkSize = 1000;
        /// <summary>
        /// Last place fetched by GetPlaceDetail, checked against the requested Id before reuse; it
        /// stays null until the first successful lookup.
        /// </summary>
        private Torrimex.Client.Model.Dto.Places.PlaceDetailDto? _placeDetailDto;
        private readonly IItemQueryService _itemQueryService;

        public ItemCreatorService(
            IItemRepo itemRepo,
            IStateMachine<TorrimexSetting> torrimexSettingState,
            ILogService logService,
            IPlaceRepo placeRepo,
            IFileImportRepo fileImportRepo,
            IStateMachine<LabelTemplatePropertyMappingConfig> propertyMappingState,
            IAdvancedSearchRepo advancedSearchRepo,
            IQueryDefinitionService queryDefinitionService,
            IItemQueryService itemQueryService)
        {
            _itemRepo = itemRepo;
            _torrimexSettingState = torrimexSettingState;
            _logService = logService;
            _placeRepo = placeRepo;
            _fileImportRepo = fileImportRepo;
            _propertyMappingState = propertyMappingState;
            _advancedSearchRepo = advancedSearchRepo;
            _queryDefinitionService = queryDefinitionService;
            _itemQueryService = itemQueryService;
        }

        /// <summary>
        /// The mapping config is matched to the print template path ignoring case, so
        /// "Labels/A.btw" matches "labels/a.btw". If nothing matches, null mappings go to
        /// GetMappingValues. The first setting entry supplies the printer place. A null result
        /// means failure, and GetLastException gives the cause.
        /// </summary>
        public async Task<ItemDetailDto> CreateSingleItemAsync(PrintModel printModel)
        {
            // Cleared first so a failure from an earlier call is not reported for this one.
            _lastException = null;
            var torrimexConfig = await _torrimexSettingState.GetStateCollectionAsync().ConfigureAwait(false);

            var craftProperties = await _propertyMappingState.GetStateCollectionAsync().ConfigureAwait(false);
            var mappingConfig = craftProperties?.FirstOrDefault(x => string.Equals(x.TemplatePath, printModel.PrintTemplate.TemplatePath, StringComparison.OrdinalIgnoreCase));
            var mappingValues = printModel.PrintProperties.GetMappingValues(mappingConfig?.PropertyMappings, null);
            var importConfig = FileImportPropertyMapping.ItemFileImportMapping;

            // A found item is updated rather than a second item being created for the same print.
            var existingItem = await _itemQueryService.GetSingleItemDetailAsync(printModel).ConfigureAwait(false);
            if (existingItem != null)
            {
                // Update existing item
                return await UpdateItem(existingItem, printModel, torrimexConfig[0], mappingValues, importConfig).ConfigureAwait(false);
            }
            else
            {
                // Create new item
                return await CreateItem(printModel, torrimexConfig[0], mappingValues, importConfig).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds an AddItemDto with a single RFID tag, fills its properties from the print's
        /// substrings and posts it with retries. Nothing is thrown to the caller: repo errors are
        /// stored in _lastException, any other exception is logged as critical, and both cases
        /// yield null.
        /// </summary>
        private async Task<ItemDetailDto?> CreateItem(PrintModel printModel, TorrimexSetting torrimexSetting, Dictionary<string, string> mappingValues, Dictionary<string, FileImportConfig> importConfig)
        {
            try
            {
                var tagNumber = printModel.ExistingItemTag;
                // The tag defaults to the print's existing tag, but a mapped "TagNumber" value
                // wins; for example, existing "A1" with mapped "B2" sends "B2".
                if (mappingValues.TryGetValue("TagNumber", out var tag))
                {
                    tagNumber = tag;
                }

                // When UseInnerSku is set, SkuSummary.InnerSku must be present, because its Id is
                // read through the null-forgiving operator.
                var createItemDto = new AddItemDto
                {
                    Name = printModel.Name,
                    Description = printModel.Description,
                    SkuId = printModel.UseInnerSku ? printModel.SkuSummary.InnerSku!.Id : printModel.SkuSummary.Id,
                    PlaceId = torrimexSetting.PrinterPlaceId,
                    ItemTagList = new List<WriteTagDto>
                    {
                        new()
                        {
                            TagType = TagType.Rfid,
                            TagNumber = tagNumber
                        }
                    }
                };

                // Basic properties are set first, then extended ones; null is passed as the
                // existing item because none exists yet.
                createItemDto.SetPropertiesFromSubstrings(printModel.PrintProperties, mappingValues, importConfig);
                createItemDto.SetItemExtendedPropertiesFromSubstrings(printModel.PrintProperties, mappingValues, importConfig, null);

                _logService.LogMessage($"Creating Item: {Newtonsoft.Json.JsonConvert.SerializeObject(createItemDto)}");

                var createResult = await RepoExtensions.RequestWithRetryAsync(() => _itemRepo.CreateItem(createItemDto), _logService, "Failed to create item")
                    .ConfigureAwait(false);

                if (createResult.IsSuccess)
                {
                    _logService.LogMessage($"Item Created: Id '{createResult.ReturnValue!.Id}', TagNumber: {createResult.ReturnValue.TagNumber}");
                }
                else
                {
                    // The as cast yields null for a failure that is not a WebRepoException, so
                    // GetLastException can return null even though this returns null.
                    _lastException = createResult.Exception as WebRepoException;
                    return null;
                }

                return createResult?.ReturnValue;
            }
            catch (WebRepoException ex)
            {
                _lastException = ex;
                return null;
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"Unexpected error in CreateItem", Melvetor.Squid.Contract.Enums.ErrorLevel.Critical, ex);
                return null;
            }
        }

        /// <summary>
        /// Works in two steps: it updates the item's properties from a DTO built on the existing
        /// item, then sends a separate tag update only if the tag number that comes back differs
        /// from the wanted one. Returns the result of the last request, or null on any failure,
        /// with the same error handling as CreateItem.
        /// </summary>
        private async Task<ItemDetailDto?> UpdateItem(ItemDetailDto existingItem, PrintModel printModel, TorrimexSetting torrimexSetting, Dictionary<string, string> mappingValues, Dictionary<string, FileImportConfig> importConfig)
        {
            try
            {
                var tagNumber = printModel.ExistingItemTag;
                // Same tag choice as in CreateItem: a mapped "TagNumber" overrides the print's
                // existing tag.
                if (mappingValues.TryGetValue("TagNumber", out var tag))
                {
                    tagNumber = tag;
                }

                var updateItemDto = new UpdateItemDto(existingItem);

                updateItemDto.SetPropertiesFromSubstrings(printModel.PrintProperties, mappingValues, importConfig);
                // Unlike the create path, the existing item is passed on to the extended property
                // step.
                updateItemDto.SetItemExtendedPropertiesFromSubstrings(printModel.PrintProperties, mappingValues, importConfig, existingItem);

                _logService.LogMessage($"Updating Item: {Newtonsoft.Json.JsonConvert.SerializeObject(updateItemDto)}");

                var updateResult = await RepoExtensions.RequestWithRetryAsync(() => _itemRepo.UpdateItem(updateItemDto), _logService, "Failed to update item")
                    .ConfigureAwait(false);

                if (updateResult.IsSuccess)
                {
                    _logService.LogMessage($"Item Updated: Id '{updateResult.ReturnValue.Id}'");
                }
                else
                {
                    _lastException = updateResult.Exception as WebRepoException;
                    return null;
                }

               
                var updateTagResult = updateResult.ReturnValue;
                // The string comparison is ordinal and case-sensitive, so a returned "b2" against
                // a wanted "B2" still triggers a tag update.
                if (updateTagResult != null && tagNumber != updateTagResult.TagNumber)
                {
                    _logService.LogMessage($"Updating Item TagNumber. Old: '{updateTagResult.TagNumber}' New: '{tagNumber}'");
                    var updateTagDto = new UpdateItemTagDto
                    {
                        Id = updateTagResult.Id,
                        ItemTagList = new List<WriteTagDto>
                    {
                        new()
                        {
                            TagType = TagType.Rfid,
                            TagNumber = tagNumber
                        }
                    }
                    };
                    // The property update has already been saved at this point, so a failure here
                    // returns null even though the item's properties were changed.
                    var updateTagResult2 = await RepoExtensions.RequestWithRetryAsync(() => _itemRepo.UpdateTag(updateTagDto), _logService, "Failed to update item")
                    .ConfigureAwait(false);

                    if (updateTagResult2.IsSuccess)
                    {
                        _logService.LogMessage($"Item Tag Updated: Id '{updateTagResult2.ReturnValue.Id}'");
                    }
                    else
                    {
                        _lastException = updateTagResult2.Exception as WebRepoException;
                        return null;
                    }
                    // The tag update's result replaces the property update's result as the
                    // returned item.
                    return updateTagResult2.ReturnValue;
                }
                return updateResult.ReturnValue;
            }
            catch (WebRepoException ex)
            {
                _lastException = ex;
                return null;
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"Unexpected error in UpdateItem", Melvetor.Squid.Contract.Enums.ErrorLevel.Critical, ex);
                return null;
            }
        }

        /// <summary>
        /// Sends one item per tag batch as an Update file upload keyed on TagNumber. Missing place
        /// configuration and a failed place lookup throw to the caller because they happen before
        /// the try block. Failures inside the try are logged and give false.
        /// </summary>
        public async Task<bool> BulkCreateItemsAsync(PrintModel printModel, List<TagNumberBatch> tagNumbers)
        {
            _lastException = null;
            var torrimexConfig = await _torrimexSettingState.GetStateCollectionAsync().ConfigureAwait(false);
            // -- Creating Item -----------------------------------------------
            var craftProperties = await _propertyMappingState.GetStateCollectionAsync().ConfigureAwait(false);
            var labelMappingConfig = craftProperties?.FirstOrDefault(x => string.Equals(x.TemplatePath, printModel.PrintTemplate.TemplatePath, StringComparison.OrdinalIgnoreCase));

            if (torrimexConfig == null || !torrimexConfig.Any() || torrimexConfig[0].PrinterPlaceId.Equals(Guid.Empty))
                throw new InvalidOperationException("Default Place not configured in Application Settings");

            // Set Place Detail
            var placeDetail = await GetPlaceDetail(torrimexConfig[0].PrinterPlaceId).ConfigureAwait(false);
            // Keeps basic properties and item-level extended properties only; extended properties
            // flagged as SKU-level are left out of the upload.
            var properties = printModel.PrintProperties.Where(x => x.SubstringPropertyType == SubstringPropertyTypeOptions.BasicProperty || (x.SubstringPropertyType == SubstringPropertyTypeOptions.ExtendedProperty && !x.IsSkuLevelExtendedProperty)).ToList();

            try
            {
                var tagMappingValues = tagNumbers.GetTagMappingValues(properties, labelMappingConfig?.PropertyMappings, _logService);

                // Entities carry the SKU number (the inner SKU's when UseInnerSku is set) and the
                // place name rather than their ids.
                var entityDtos = properties.ToFileUploadEntityDto(FileImportPropertyMapping.ItemFileImportMapping, tagMappingValues, printModel.UseInnerSku ? printModel.SkuSummary.InnerSku!.SkuNumber : printModel.SkuSummary.SkuNumber, placeDetail.Name);

                // Rows are keyed on TagNumber. Entities starts empty and is filled with each chunk
                // in the loop below.
                var fileUploadDto = new FileUploadDto
                {
                    FileUploadOperation = FileUploadOperation.Update,
                    UniqueProperty = "TagNumber",
                    Entities = new List<FileUploadEntityDto>()
                };
                _logService.LogMessage($"FileUploadDto: {Newtonsoft.Json.JsonConvert.SerializeObject(entityDtos)}");

                var chunks = entityDtos.ChunkBy(MaxBulkImportChunkSize);
                foreach (var chunk in chunks)
                {
                    // The same DTO is reused with its Entities replaced per chunk, and requests
                    // are awaited one at a time, so earlier chunks are already imported when a
                    // later one fails and the method returns false.
                    fileUploadDto.Entities = chunk;

                    var importResultEntity = await _fileImportRepo.ImportItems(fileUploadDto).ConfigureAwait(false);
                    if (importResultEntity.Result == FileUploadResultType.Success)
                    {
                        _logService.LogMessage($"Import Items Result: {Newtonsoft.Json.JsonConvert.SerializeObject(importResultEntity.ResultItems)}");
                    }
                    else
                    {
                        // Caught by the handler below, which turns any failing chunk into a logged
                        // false.
                        throw new InvalidOperationException($"Import Item errors: {Newtonsoft.Json.JsonConvert.SerializeObject(importResultEntity.ResultItems)}");
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"Error on BulkCreateItemsAsync", Melvetor.Squid.Contract.Enums.ErrorLevel.Critical, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks that the printer place is configured and can be fetched, and fills the place
        /// cache on the way. The configuration check throws inside the try, so every failure here
        /// is logged and reported as false rather than thrown.
        /// </summary>
        public async Task<bool> ValidateCreatePlaceAsync()
        {
            try
            {
                var torrimexConfig = await _torrimexSettingState.GetStateCollectionAsync().ConfigureAwait(false);
                if (torrimexConfig == null || !torrimexConfig.Any() || torrimexConfig[0].PrinterPlaceId.Equals(Guid.Empty))
                    throw new InvalidOperationException("Default Place not configured in Application Settings");

                var placeDetail = await GetPlaceDetail(torrimexConfig[0].PrinterPlaceId).ConfigureAwait(false);

                return placeDetail != null;
            }
            catch (Exception ex)
            {
                _logService.LogMessage("Error validating create place", Melvetor.Squid.Contract.Enums.ErrorLevel.Critical, ex);
                return false;
            }
        }

        private async Task<Torrimex.Client.Model.Dto.Places.PlaceDetailDto> GetPlaceDetail(Guid placeId)
        {
            // Fetches again when nothing is cached or the configured place has changed; for
            // example, switching from place A to place B fetches B and replaces the cache.
            if (_placeDetailDto == null || _placeDetailDto.Id != placeId)
            {
                var placeDetailResult = await RepoExtensions.RequestWithRetryAsync(() => _placeRepo.GetPlaceById(placeId), _logService, "Error getting place details")
               .ConfigureAwait(false);
                // A failed lookup throws before the assignment, so the earlier cached place is
                // kept.
                if (!placeDetailResult.IsSuccess)
                    throw new InvalidOperationException("Place does not exists.", placeDetailResult.Exception);

                _placeDetailDto = placeDetailResult.ReturnValue;
            }
            return _placeDetailDto;
        }
        /// <summary>
        /// Returns the failure recorded by the latest single-item call. It is null after success,
        /// when the failure was not a WebRepoException, when an unexpected exception occurred, or
        /// after BulkCreateItemsAsync reset it.
        /// </summary>
        public WebRepoException GetLastException()
        {
            return _lastException;
        }
    }
}
