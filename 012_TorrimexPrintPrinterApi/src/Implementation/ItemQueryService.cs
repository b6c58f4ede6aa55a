/*
 * Finds one existing item for a print request by filling the configured item query definitions
 * with values taken from the print model, then running one of three lookups. Both public methods
 * do the same preparation. They read the settings and template-mapping state, validate them, write
 * the tag count and tag number into the print properties, fill a copied definition list and force
 * its SkuId value. After that, GetItemSummary or GetItemDetail picks the lookup: a single-property
 * match, a plain item query, or an advanced search that also matches extended properties.
 * Exceptions raised during a lookup are logged and turned into null, so null covers both "no
 * match" and "failed".
 */
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Extensions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.PrinterApi.Constants;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
  public class ItemQueryService : IItemQueryService
  {
    private readonly IItemRepo _itemRepo;
    /// <summary>
    /// Settings state; only the first element of its collection is read, for the place id and the
    /// item query definitions.
    /// </summary>
    private readonly IStateMachine<TorrimexSetting> _torrimexSettingState;
    private readonly ILogService _logService;
    /// <summary>
    /// Mapping configs, each tied to a template path; at most one is chosen per request, by
    /// matching that path.
    /// </summary>
    private readonly IStateMachine<LabelTemplatePropertyMappingConfig> _propertyMappingState;
    private readonly IAdvancedSearchRepo _advancedSearchRepo;
    private readonly IQueryDefinitionService _queryDefinitionService;

    public ItemQueryService(IItemRepo itemRepo, IStateMachine<TorrimexSetting> torrimexSettingState, ILogService logService, IStateMachine<LabelTemplatePropertyMappingConfig> propertyMappingState, IAdvancedSearchRepo advancedSearchRepo, IQueryDefinitionService queryDefinitionService)
    {
      this._itemRepo = itemRepo;
      this._torrimexSettingState = torrimexSettingState;
      this._logService = logService;
      this._propertyMappingState = propertyMappingState;
      this._advancedSearchRepo = advancedSearchRepo;
      this._queryDefinitionService = queryDefinitionService;
    }

    /// <summary>
    /// Throws InvalidOperationException when settings are missing or the place id is unset. Returns
    /// null when no query definitions are configured, when required fields are not valid, or when
    /// the lookup finds nothing or fails. It also writes into printModel.PrintProperties as a side
    /// effect.
    /// </summary>
    public async Task<ItemSummaryDto> GetSingleItemSummaryAsync(PrintModel printModel)
    {
      IList<TorrimexSetting> torrimexConfig = await this._torrimexSettingState.GetStateCollectionAsync().ConfigureAwait(false);
      IList<LabelTemplatePropertyMappingConfig> templateExtensionCols = await this._propertyMappingState.GetStateCollectionAsync().ConfigureAwait(false);
      // The template path is matched case-insensitively. The result is null when the state
      // collection is null or nothing matches, and in that case null PropertyMappings are passed
      // to GetMappingValues below.
      LabelTemplatePropertyMappingConfig templateExtension = templateExtensionCols != null ? templateExtensionCols.FirstOrDefault((LabelTemplatePropertyMappingConfig x) => string.Equals(x.TemplatePath, printModel.PrintTemplate.TemplatePath, StringComparison.OrdinalIgnoreCase)) : (LabelTemplatePropertyMappingConfig)null;
      if (torrimexConfig == null || !torrimexConfig.Any<TorrimexSetting>())
        throw new InvalidOperationException("Application Settings is not set.");
      Guid printerPlaceId = torrimexConfig[0].PrinterPlaceId;
      // A default Guid is treated as not configured and stops the request before any property is
      // written.
      if (printerPlaceId.Equals(new Guid()))
        throw new InvalidOperationException("Default Place not configured in Application Settings");
      // The same count is stored under the plain name and under the name AsSubstringName produces
      // from it. These writes come before GetMappingValues, which reads PrintProperties.
      printModel.PrintProperties.SetSubstringValue(printModel.PrintBatchLabelCount.ToString(), "Tag Count", SubstringPropertyTypeOptions.Core, TemplateDataTypes.Substring);
      printModel.PrintProperties.SetSubstringValue(printModel.PrintBatchLabelCount.ToString(), "Tag Count".AsSubstringName(), SubstringPropertyTypeOptions.Core, TemplateDataTypes.Substring);
      // ExistingItemTag is stored as "Tag Number" the same way, so query definitions can take
      // their values from it.
      printModel.PrintProperties.SetSubstringValue(printModel.ExistingItemTag, "Tag Number", SubstringPropertyTypeOptions.Core, TemplateDataTypes.Substring);
      Dictionary<string, string> mappingValues = printModel.PrintProperties.GetMappingValues((IList<LabelTemplatePropertyMapping>)templateExtension?.PropertyMappings, (ILogService)null);
      Dictionary<string, FileImportConfig> itemFileImportMapping = FileImportPropertyMapping.ItemFileImportMapping;
      // With no configured definitions the method returns null without contacting any repository.
      if (torrimexConfig[0].ItemQueryDefinition.Any<QueryDefinition>())
      {
        // The copy from DeepCopy receives the per-request values, so the list in the settings
        // state is not written to here.
        List<QueryDefinition> queryDefinitions = ReflectionExtensions.DeepCopy<List<QueryDefinition>>(torrimexConfig[0].ItemQueryDefinition);
        string[] extPropPrefixes = new string[1] { "ItemExtProp" };
        // With UseInnerSku set, SkuSummary.InnerSku must be non-null; otherwise the outer
        // SkuSummary.Id is used.
        Guid skuId = printModel.UseInnerSku ? printModel.SkuSummary.InnerSku.Id : printModel.SkuSummary.Id;
        queryDefinitions = _queryDefinitionService.GetItemQueryDefinitionValues(queryDefinitions, printModel, mappingValues, extPropPrefixes);
        // This runs after GetItemQueryDefinitionValues, so the chosen SKU id overrides any value
        // filled in for "SkuId". FieldName is compared case-sensitively, only the first such
        // definition is set, and a list without one is not constrained by SKU.
        QueryDefinition queryDefinition = queryDefinitions.FirstOrDefault(x => x.FieldName == "SkuId");
        if (queryDefinition != null)
          queryDefinition.Value = skuId.ToString();
        // Invalid required fields end the request with null before any repository call.
        if (!_queryDefinitionService.IsRequiredFieldsValid(queryDefinitions))
          return (ItemSummaryDto)null;
        ItemSummaryDto singleItemSummaryAsync = await this.GetItemSummary(queryDefinitions).ConfigureAwait(false);
        return singleItemSummaryAsync;
      }
      return (ItemSummaryDto)null;
    }

    /// <summary>
    /// Same preparation and error rules as GetSingleItemSummaryAsync; only the final lookup
    /// differs, returning the full item detail.
    /// </summary>
    public async Task<ItemDetailDto> GetSingleItemDetailAsync(PrintModel printModel)
    {
      IList<TorrimexSetting> torrimexConfig = await this._torrimexSettingState.GetStateCollectionAsync().ConfigureAwait(false);
      IList<LabelTemplatePropertyMappingConfig> templateExtensionCols = await this._propertyMappingState.GetStateCollectionAsync().ConfigureAwait(false);
      LabelTemplatePropertyMappingConfig templateExtension = templateExtensionCols != null ? templateExtensionCols.FirstOrDefault((LabelTemplatePropertyMappingConfig x) => string.Equals(x.TemplatePath, printModel.PrintTemplate.TemplatePath, StringComparison.OrdinalIgnoreCase)) : (LabelTemplatePropertyMappingConfig)null;
      if (torrimexConfig == null || !torrimexConfig.Any<TorrimexSetting>())
        throw new InvalidOperationException("Application Settings is not set.");
      Guid printerPlaceId = torrimexConfig[0].PrinterPlaceId;
      if (printerPlaceId.Equals(new Guid()))
        throw new InvalidOperationException("Default Place not configured in Application Settings");
      printModel.PrintProperties.SetSubstringValue(printModel.PrintBatchLabelCount.ToString(), "Tag Count", SubstringPropertyTypeOptions.Core, TemplateDataTypes.Substring);
      printModel.PrintProperties.SetSubstringValue(printModel.PrintBatchLabelCount.ToString(), "Tag Count".AsSubstringName(), SubstringPropertyTypeOptions.Core, TemplateDataTypes.Substring);
      printModel.PrintProperties.SetSubstringValue(printModel.ExistingItemTag, "Tag Number", SubstringPropertyTypeOptions.Core, TemplateDataTypes.Substring);
      Dictionary<string, string> mappingValues = printModel.PrintProperties.GetMappingValues((IList<LabelTemplatePropertyMapping>)templateExtension?.PropertyMappings, (ILogService)null);
      Dictionary<string, FileImportConfig> itemFileImportMapping = FileImportPropertyMapping.ItemFileImportMapping;
      if (torrimexConfig[0].ItemQueryDefinition.Any<QueryDefinition>())
      {
        List<QueryDefinition> queryDefinitions = ReflectionExtensions.DeepCopy<List<QueryDefinition>>(torrimexConfig[0].ItemQueryDefinition);
        string[] extPropPrefixes = new string[1] { "ItemExtProp" };
        Guid skuId = printModel.UseInnerSku ? printModel.SkuSummary.InnerSku.Id : printModel.SkuSummary.Id;
        queryDefinitions = _queryDefinitionService.GetItemQueryDefinitionValues(queryDefinitions, printModel, mappingValues, extPropPrefixes);
        QueryDefinition queryDefinition = queryDefinitions.FirstOrDefault(x => x.FieldName == "SkuId");
        if (queryDefinition != null)
          queryDefinition.Value = skuId.ToString();
        if (!_queryDefinitionService.IsRequiredFieldsValid(queryDefinitions))
          return (ItemDetailDto)null;
        ItemDetailDto singleItemDetailAsync = await this.GetItemDetail(queryDefinitions).ConfigureAwait(false);
        return singleItemDetailAsync;
      }
      return (ItemDetailDto)null;
    }

    /// <summary>
    /// Checks run in a fixed order and the first one that holds decides the path: a single base
    /// field, then no extended properties (plain query), otherwise the advanced search.
    /// </summary>
    private async Task<ItemSummaryDto> GetItemSummary(List<QueryDefinition> queryDefinitions)
    {
      try
      {
        // An empty definition list yields null without a request.
        if (!queryDefinitions.Any<QueryDefinition>())
          return (ItemSummaryDto)null;
        string[] extPropPrefixes = new string[1] { "ItemExtProp" };
        if (this._queryDefinitionService.HasOnlyOneBaseFieldToMatch(queryDefinitions))
        {
          // GetItemWithProperty yields an ItemDetailDto, which is assigned here to the summary
          // type.
          ItemSummaryDto itemWithPropertyAsync = await this.GetItemWithProperty(queryDefinitions).ConfigureAwait(false);
          return itemWithPropertyAsync;
        }
        if (!this._queryDefinitionService.HasExtendedProperties(queryDefinitions, extPropPrefixes))
        {
          ItemSummaryDto bySimpleQueryAsync = await this.GetSummaryItemBySimpleQuery(queryDefinitions).ConfigureAwait(false);
          return bySimpleQueryAsync;
        }
        ItemDetailDto byAdvancedQueryAsync = await this.GetItemByAdvancedQuery(queryDefinitions, extPropPrefixes).ConfigureAwait(false);
        // The advanced path always yields a detail object, handed back as a summary.
        return (ItemSummaryDto)byAdvancedQueryAsync;
      }
      catch (Exception ex)
      {
        // Any exception from the three lookups is logged here, and the caller sees null just as
        // for "no match".
        this._logService.LogMessage("Failed to get existing item", ErrorLevel.Error, ex);
        return (ItemSummaryDto)null;
      }
    }

    /// <summary>
    /// Same branch order as GetItemSummary, but the plain-query path adds a second call to load the
    /// full detail.
    /// </summary>
    private async Task<ItemDetailDto> GetItemDetail(List<QueryDefinition> queryDefinitions)
    {
      try
      {
        if (!queryDefinitions.Any<QueryDefinition>())
          return (ItemDetailDto)null;
        string[] extPropPrefixes = new string[1] { "ItemExtProp" };
        if (this._queryDefinitionService.HasOnlyOneBaseFieldToMatch(queryDefinitions))
          return await this.GetItemWithProperty(queryDefinitions).ConfigureAwait(false);
        return !this._queryDefinitionService.HasExtendedProperties(queryDefinitions, extPropPrefixes) ? await this.GetItemBySimpleQuery(queryDefinitions).ConfigureAwait(false) : await this.GetItemByAdvancedQuery(queryDefinitions, extPropPrefixes).ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        this._logService.LogMessage("Failed to get existing item", ErrorLevel.Error, ex);
        return (ItemDetailDto)null;
      }
    }

    /// <summary>
    /// GetOneBaseFieldToMatch picks the definition. Its field name, value and converted comparison
    /// operator go to GetItemsWithProperty, and the first returned item is used. The result is null
    /// when ReturnValue is null or empty.
    /// </summary>
    private async Task<ItemDetailDto> GetItemWithProperty(
      List<QueryDefinition> queryDefinitions)
    {
      QueryDefinition definition = this._queryDefinitionService.GetOneBaseFieldToMatch(queryDefinitions);
      string @field = definition.FieldName;
      // The error text carries the field and value, e.g. FieldName "Barcode" with Value "A1" logs
      // "Error getting item with property Barcode = 'A1'".
      RequestResult<List<ItemDetailDto>> requestResult = await RepoExtensions.RequestWithRetryAsync<List<ItemDetailDto>>((Func<Task<List<ItemDetailDto>>>) (() => _itemRepo.GetItemsWithProperty(@field, definition.Value, QueryDefinitionConverters.ToComparisonType(definition.ComparisonOperator))), this._logService, "Error getting item with property " + @field + " = '" + definition.Value + "'", (string) null, 1000, 1).ConfigureAwait(false);
      return requestResult.ReturnValue?.FirstOrDefault<ItemDetailDto>();
    }

    private async Task<ItemSummaryDto> GetSummaryItemBySimpleQuery(
      List<QueryDefinition> queryDefinitions)
    {
      // A null builder from BuildQuery means no query could be formed, so null is returned without
      // a request.
      QueryBuilder<ItemSummaryDto> query = this._queryDefinitionService.BuildQuery<ItemSummaryDto>(queryDefinitions);
      if (query == null)
        return (ItemSummaryDto) null;
      RequestResult<PageResult<ItemSummaryDto>> requestResult = await RepoExtensions.RequestWithRetryAsync<PageResult<ItemSummaryDto>>((Func<Task<PageResult<ItemSummaryDto>>>) (() => ((IBaseItemRepo) this._itemRepo).QueryItems(query.Build())), this._logService, "Error getting matched items").ConfigureAwait(false);
      // Only a successful, non-empty page yields an item; the first item of the page is taken and
      // any others are ignored.
      if (requestResult.IsSuccess)
      {
        PageResult<ItemSummaryDto> returnValue = requestResult.ReturnValue;
        if (returnValue != null && returnValue.Any<ItemSummaryDto>())
          return requestResult.ReturnValue?.FirstOrDefault<ItemSummaryDto>();
      }
      return (ItemSummaryDto) null;
    }

    /// <summary>
    /// Two round trips: the summary query finds the item's Id, then GetItemDetail loads the full
    /// record for that Id.
    /// </summary>
    private async Task<ItemDetailDto> GetItemBySimpleQuery(
      List<QueryDefinition> queryDefinitions)
    {
      ItemSummaryDto item = await this.GetSummaryItemBySimpleQuery(queryDefinitions).ConfigureAwait(false);
      if (item == null)
        return (ItemDetailDto) null;
      RequestResult<ItemDetailDto> itemDetail = await RepoExtensions.RequestWithRetryAsync<ItemDetailDto>((Func<Task<ItemDetailDto>>) (() => ((IBaseItemRepo) this._itemRepo).GetItemDetail(item.Id)), this._logService, string.Format("Error getting items detail: '{0}'", (object) item.Id)).ConfigureAwait(false);
      if (!itemDetail.IsSuccess || itemDetail.ReturnValue == null)
        return (ItemDetailDto) null;
      return itemDetail.ReturnValue;
    }

    private async Task<ItemDetailDto> GetItemByAdvancedQuery(
      List<QueryDefinition> queryDefinitions,
      params string[] extPropPrefixes)
    {
      // The builder receives the extended-property prefixes so that those fields can be included
      // in the custom query; a null builder ends the lookup.
      AdvancedSearchQueryBuilder<ItemDetailDto> query = this._queryDefinitionService.BuildAdvancedQuery<ItemDetailDto>(queryDefinitions, extPropPrefixes);
      if (query == null)
        return (ItemDetailDto) null;
      RequestResult<PageResult<ItemDetailDto>> requestResult = await RepoExtensions.RequestWithRetryAsync<PageResult<ItemDetailDto>>((Func<Task<PageResult<ItemDetailDto>>>) (() => _advancedSearchRepo.SearchItems(new AdvancedSearchDto()
      {
          CustomQuery = query.Build()
      })), this._logService, "Error getting matched items").ConfigureAwait(false);
      PageResult<ItemDetailDto> returnValue = requestResult.ReturnValue;
      // A failed request, a null page or an empty page all give null.
      if (!requestResult.IsSuccess || returnValue == null || !returnValue.Any<ItemDetailDto>())
        return (ItemDetailDto) null;
      ItemDetailDto item = requestResult.ReturnValue?.FirstOrDefault<ItemDetailDto>();
      if (item == null)
        return (ItemDetailDto) null;
      // The search hit is used only for its Id. The returned object comes from a fresh
      // GetItemDetail call, not from the search result.
      RequestResult<ItemDetailDto> itemDetail = await RepoExtensions.RequestWithRetryAsync<ItemDetailDto>((Func<Task<ItemDetailDto>>) (() => ((IBaseItemRepo) this._itemRepo).GetItemDetail(item.Id)), this._logService, string.Format("Error getting items detail: '{0}'", (object) item.Id)).ConfigureAwait(false);
      if (!itemDetail.IsSuccess || itemDetail.ReturnValue == null)
        return (ItemDetailDto) null;
      return itemDetail.ReturnValue;
    }
  }
}
