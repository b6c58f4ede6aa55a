/*
 * Supplies the names available for substring substitution: the public string constants declared on
 * CoreSubstringProperties, ItemSubstringProperties and OrderSubstringProperties, each passed
 * through AsSubstringName, plus the item-level extended property summaries fetched from the
 * extended property repository. The constant names are found by reflection, so a new const string
 * in any of those three classes appears without other changes. The repository lookup never throws
 * to its caller and falls back to an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Model.Query;
using Torrimex.Print.PrinterApi.Constants;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Client.Extensions;
using Torrimex.Print.PrinterApi.Extensions;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class SubstringSourceProvider : ISubstringSourceProvider
    {
        private readonly IExtendedPropertyRepo _extendedPropertyRepo;
        private readonly ILogService _logService;

        public SubstringSourceProvider(IExtendedPropertyRepo extendedPropertyRepo, ILogService logService)
        {
            _extendedPropertyRepo = extendedPropertyRepo;
            _logService = logService;
        }

        public IEnumerable<string> GetConstantSubstringNames()
        {
            // Local function that gathers the constant fields of the three classes in fixed order,
            // core then item then order; names repeated across classes are kept, not merged.
            IEnumerable<FieldInfo> FieldInfo()
            {
                var coreSubStrings = Constants(typeof(CoreSubstringProperties));
                var itemSubStrings = Constants(typeof(ItemSubstringProperties));
                var orderSubStrings = Constants(typeof(OrderSubstringProperties));
                return coreSubStrings
                    .Concat(itemSubStrings)
                    .Concat(orderSubStrings);
            }

            return FieldInfo().Select(field => ((string) field.GetRawConstantValue()).AsSubstringName());
        }

        public async Task<IList<ExtendedPropertySummaryDto>> GetItemExtendedPropertiesAsync()
        {
            try
            {
                var query = QueryBuilder<ExtendedPropertySummaryDto>
                    .NewQuery(t => t.TemplateType, TemplateFor.Item)
                    .TakeAll();

                // Every failure path ends at the empty list returned at the end, so callers never
                // receive null: an unsuccessful result, a null or empty return value, or an
                // exception from the query or the retry helper.
                var result = await RepoExtensions.RequestWithRetryAsync(
                        () => _extendedPropertyRepo.QueryExtendedProperties(query.Build().AsRestQuery()),
                        _logService, "Error getting extended properties")
                    .ConfigureAwait(false);

                if (result.IsSuccess && result.ReturnValue != null && result.ReturnValue.Any())
                    return result.ReturnValue.ToList();
            }
            catch (Exception ex)
            {
                _logService?.LogMessage("Error getting item extended properties", ErrorLevel.Warning, ex);
            }

            return new List<ExtendedPropertySummaryDto>();
        }

        /// <summary>
        /// FlattenHierarchy with Static also picks up public constants inherited from base classes;
        /// IsLiteral keeps only const fields, so static readonly ones are excluded, and the type
        /// check makes the string cast in GetConstantSubstringNames hold.
        /// </summary>
        private static IEnumerable<FieldInfo> Constants(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(f => f.IsLiteral && !f.IsInitOnly && f.FieldType == typeof(string));
        }
    }
}
