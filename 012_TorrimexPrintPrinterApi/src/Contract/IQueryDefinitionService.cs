using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.PrinterApi.Model;
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Validates and builds item query definitions used by print asset lookups.
    /// </summary>
    public interface IQueryDefinitionService
    {
        /// <summary>
        /// Checks whether the query definition list contains only one base field to match.
        /// </summary>
        /// <param name="queryDefinitions">The query definitions to inspect.</param>
        /// <returns><see langword="true"/> when only one in-scope base field query is present.</returns>
        bool HasOnlyOneBaseFieldToMatch(List<QueryDefinition> queryDefinitions);

        /// <summary>
        /// Gets the single in-scope base field to match.
        /// </summary>
        /// <param name="queryDefinitions">The query definitions to inspect.</param>
        /// <returns>The matching query definition.</returns>
        /// <exception cref="InvalidOperationException">Thrown when zero, or more than one, matching definitions are present.</exception>
        QueryDefinition GetOneBaseFieldToMatch(List<QueryDefinition> queryDefinitions);

        /// <summary>
        /// Checks whether any query definition uses one of the supplied extended-property prefixes.
        /// </summary>
        /// <param name="queryDefinitions">The query definitions to inspect.</param>
        /// <param name="extPropPrefixes">Extended-property prefixes to match.</param>
        /// <returns><see langword="true"/> when at least one in-scope extended-property definition exists.</returns>
        bool HasExtendedProperties(List<QueryDefinition> queryDefinitions, params string[] extPropPrefixes);

        /// <summary>
        /// Determines whether all required print query definitions are present and have populated values.
        /// </summary>
        /// <param name="queryDefinitions">The query definitions to inspect.</param>
        /// <returns><see langword="true"/> when all required fields are valid.</returns>
        bool IsRequiredFieldsValid(List<QueryDefinition> queryDefinitions);

        /// <summary>
        /// Resolves in-scope query definition values against the print model or mapped file values.
        /// </summary>
        /// <param name="queryDefinitions">The query definitions to populate.</param>
        /// <param name="printModel">The print model containing asset, order, or SKU values.</param>
        /// <param name="mappingValues">Mapped source values keyed by file type when available.</param>
        /// <param name="excludedExtPropPrefixes">Extended-property prefixes to exclude from this pass.</param>
        /// <returns>The refreshed query definitions.</returns>
        List<QueryDefinition> GetItemQueryDefinitionValues(List<QueryDefinition> queryDefinitions, PrintModel printModel, Dictionary<string, string> mappingValues, params string[] excludedExtPropPrefixes);

        /// <summary>
        /// Builds a standard item search query from query definitions.
        /// </summary>
        /// <typeparam name="T">The item query type.</typeparam>
        /// <param name="queryDefinitions">The query definitions to translate.</param>
        /// <param name="excludedExtPropPrefixes">Extended-property prefixes to exclude from this query.</param>
        /// <returns>A query builder ready to build a standard item search.</returns>
        QueryBuilder<T> BuildQuery<T>(List<QueryDefinition> queryDefinitions, params string[] excludedExtPropPrefixes) where T : class, new();

        /// <summary>
        /// Builds an advanced item search query from query definitions.
        /// </summary>
        /// <typeparam name="T">The item query type.</typeparam>
        /// <param name="queryDefinitions">The query definitions to translate.</param>
        /// <param name="extPropPrefixes">Extended-property prefixes to include in this query.</param>
        /// <returns>An advanced query builder ready to build an advanced item search.</returns>
        AdvancedSearchQueryBuilder<T> BuildAdvancedQuery<T>(List<QueryDefinition> queryDefinitions, params string[] extPropPrefixes) where T : class, new();
    }
}
