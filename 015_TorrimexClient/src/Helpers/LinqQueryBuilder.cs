using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Helpers
{
    /// <summary>
    /// Builds LINQ expression trees from advanced-search DTOs. Property names are always resolved
    /// through a caller-supplied lookup, not taken straight from the request, except in the
    /// in-memory sort helpers.
    /// </summary>
    public static class LinqQueryBuilder
    {
        #region Create Expression Query  
        /// <summary>  
        /// Builds dynamic query from query DTO.  
        /// </summary>  
        /// <typeparam name="T">Type of entity on which query expression needs to be built</typeparam>
        /// <param name="queryDto">query DTO</param>
        /// <param name="lookup">Lookup dictionary for all the properties allowed to be queried on.</param>  
        /// <returns>Expression query</returns>  
        public static Expression<Func<T, bool>> BuildQuery<T>(CustomDetailedQueryDto queryDto, IDictionary<string, string> lookup)
        {
            Expression<Func<T, bool>> lambda = null;
            for (int i = 0; i < queryDto.Rules.Count; i++)
            {
                CustomDetailedQueryDto rule = queryDto.Rules[i];
                Expression<Func<T, bool>> predicate = null;
                // A nested group is built on its own with its own LogicalCondition. The result is
                // then joined to its siblings with this level's LogicalCondition.
                if (rule.Rules != null && rule.Rules.Count > 0)
                {
                    predicate = BuildQuery<T>(rule, lookup);
                    //and or based on parent rule
                    if (lambda == null)
                    {
                        lambda = PredicateBuilder.Create<T>(predicate);
                    }
                    else
                    {
                        // The first predicate only seeds lambda. The parent's And/Or applies from
                        // the second rule on. A group with no rules returns null.
                        if (queryDto.LogicalCondition == LogicalCondition.And)
                        {
                            lambda = PredicateBuilder.And<T>(lambda, predicate);
                        }
                        else
                        {
                            lambda = PredicateBuilder.Or<T>(lambda, predicate);
                        }
                    }
                }
                else //no rules, concrete expression
                {
                    // Comparators not listed below fall back to Equals.
                    ExpressionComparer expressionComparer = ExpressionComparer.Equals;
                    bool isComplementOfExpression = false;
                    switch (rule.Comparator)
                    {
                        case ComparisonType.Equals:
                            expressionComparer = ExpressionComparer.Equals;
                            break;
                        case ComparisonType.NotEquals:
                            expressionComparer = ExpressionComparer.NotEqual;
                            break;
                        case ComparisonType.Contains:
                            expressionComparer = ExpressionComparer.Contains;
                            break;
                        case ComparisonType.DoesNotContain:
                            isComplementOfExpression = true;
                            expressionComparer = ExpressionComparer.Contains;
                            break;
                        case ComparisonType.IsOneOf:
                            expressionComparer = ExpressionComparer.In;
                            break;
                        case ComparisonType.IsNotOneOf:
                            isComplementOfExpression = true;
                            expressionComparer = ExpressionComparer.In;
                            break;
                        // IsEarlierThan and IsBefore both map to a strict less-than. IsLaterThan
                        // is strict, but IsOnOrAfter includes the boundary.
                        case ComparisonType.IsEarlierThan:
                            expressionComparer = ExpressionComparer.LessThan;
                            break;
                        case ComparisonType.IsBefore:
                            expressionComparer = ExpressionComparer.LessThan;
                            break;
                        case ComparisonType.IsLaterThan:
                            expressionComparer = ExpressionComparer.GreaterThan;
                            break;
                        case ComparisonType.IsOnOrAfter:
                            expressionComparer = ExpressionComparer.GreaterThanOrEqual;
                            break;
                    }

                    string properties;
                    // Only the text after the first dot is used as the lookup key. For example,
                    // "asset.meta.Size" splits into "asset" and "meta.Size", so the key is
                    // "meta.Size". A name with no dot is used whole.
                    var ruleProperty = rule.Property.Split(new char[] { '.' }, 2);
                    lookup.TryGetValue(ruleProperty.Last(), out properties);

                    if (properties == null)
                    {
                        // An unknown property makes the whole query null, even if earlier sibling
                        // rules were already combined. Callers must treat null as "no filter could
                        // be built".
                        return null;
                    }

                    // A lookup value may list several comma-separated property paths, and each
                    // path is dot-separated for member access.
                    string[] propertyArray = properties.Split(new char[] { ',' });

                    if (propertyArray.Length > 1)
                    {
                        // This is the case where the custom extended property exists on the sku/product.
                        // In this case we need to OR together 2 ExtendedPropertyValue predicate expressions, where one
                        // is for the Product and the other is Skus.
                        Expression<Func<T, bool>> singlePropertyExpression = null;
                        foreach (var property in propertyArray)
                        {
                            // Every mapped path gets the same value and comparer, and the paths
                            // are ORed so a match on any of them passes.
                            singlePropertyExpression = ExpressionBuilder.BuildPredicate<T>(rule.Value, expressionComparer, property.Split(new char[] { '.' }));

                            //and or based on parent rule
                            if (predicate == null)
                            {
                                predicate = PredicateBuilder.Create<T>(singlePropertyExpression);
                            }
                            else
                            {
                                predicate = PredicateBuilder.Or<T>(predicate, singlePropertyExpression);
                            }
                        }
                    }
                    else
                    {
                        predicate = ExpressionBuilder.BuildPredicate<T>(rule.Value, expressionComparer, propertyArray[0].Split(new char[] { '.' }));
                    }


                    // Negation is applied after the per-field OR. So DoesNotContain and IsNotOneOf
                    // over several mapped fields mean that none of the fields match.
                    if (isComplementOfExpression)
                    {
                        predicate = PredicateBuilder.Not<T>(predicate);
                    }

                    //and or based on parent rule
                    if (lambda == null)
                    {
                        lambda = PredicateBuilder.Create<T>(predicate);
                    }
                    else
                    {
                        if (queryDto.LogicalCondition == LogicalCondition.And)
                        {
                            lambda = PredicateBuilder.And<T>(lambda, predicate);
                        }
                        else
                        {
                            lambda = PredicateBuilder.Or<T>(lambda, predicate);
                        }
                    }
                }
            }
            return lambda;
        }

        #endregion

        #region Custom Ordering

        /// <summary>
        /// Builds the order by expressions for the requested sort orders and applies paging to the collection.
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="sortingPagingDto"></param>
        /// <param name="lookup"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IEnumerable<T> CustomSort<T>(this IQueryable<T> collection, SortingPagingDto sortingPagingDto, IDictionary<string, string> lookup)
        {
            var orderByExpressionList = new List<string>();
            foreach (var sortOrder in sortingPagingDto.SortOrders)
            {
                // Any order other than Asc sorts descending.
                string sortBy = sortOrder.ColumnOrder == SortOrderDto.SortOrder.Asc ? "asc" : "desc";
                var sortProperty = string.IsNullOrEmpty(sortOrder.SortMapping) ? sortOrder.ColumnName : sortOrder.SortMapping;

                // This matches the first lookup key that contains sortProperty as a substring, not
                // an exact key. The result depends on the dictionary's enumeration order. If
                // nothing matches, the default pair gives a null Value, and this sort order is
                // skipped.
                var sortByLookup = lookup.Where(l => l.Key.Contains(sortProperty)).FirstOrDefault().Value;

                if (!string.IsNullOrEmpty(sortByLookup))
                {
                    if (!sortByLookup.Contains("ExtendedPropertyValue"))
                    {
                        // The mapped path is used when it differs from the column name. Otherwise
                        // the column name is used as is.
                        orderByExpressionList.Add($"{(sortOrder.ColumnName == sortByLookup ? sortOrder.ColumnName : sortByLookup)} {sortBy}");
                    }
                    else if (sortByLookup.Contains(","))
                    {
                        //This is because the extended property is on both Product and Sku level. Hence special ordering is required.
                        var orderableProperties = sortByLookup.Split(',');
                        orderByExpressionList.Add(
                            GetOrderByExpressionFromExtendedPropertyPath(orderableProperties[0], sortOrder.ColumnName, sortBy)
                        );
                        // The second mapped path is the sku-level one. The extra condition limits
                        // the match to extended properties flagged IsSkuLevelProperty.
                        orderByExpressionList.Add(
                            GetOrderByExpressionFromExtendedPropertyPath(orderableProperties[1], sortOrder.ColumnName, sortBy, " && IsSkuLevelProperty")
                        );
                    }
                    else
                    {
                        orderByExpressionList.Add(
                            GetOrderByExpressionFromExtendedPropertyPath(sortByLookup, sortOrder.ColumnName, sortBy)
                        );
                    }
                }
            }

            if (orderByExpressionList.Any())
            {
                collection = System.Linq.Dynamic.Core.DynamicQueryableExtensions.OrderBy(collection, string.Join(", ", orderByExpressionList));
            }

            if (sortingPagingDto.PageNumber > -1 && sortingPagingDto.NumberRecords > -1)
            {
                // PageNumber is 1-based. For example, page 3 with 20 records skips 40 and takes
                // 20. Paging is applied only when both values are 0 or more, so -1 in either turns
                // paging off.
                collection = collection.Skip((sortingPagingDto.PageNumber - 1)* sortingPagingDto.NumberRecords).Take(sortingPagingDto.NumberRecords);
            }

            return collection;
        }

        /// <summary>
        /// This is a temporary hard coding to build the "OrderBy" linq query by dynamically adding the column name into the expected path.
        ///
        /// For Example:
        ///
        /// Original: productEntity.ExtendedProperties.FirstOrDefault().ExtendedPropertyValue
        /// -->
        /// Modified: productEntity.ExtendedProperties.FirstOrDefault(ExtendedProperty.Name == [custom column name]).ExtendedPropertyValue
        /// </summary>
        /// <param name="extendedPropertyValuePath"></param>
        /// <param name="columnName"></param> 
        /// <param name="orderBy"></param>
        /// <param name="additionalConditions"></param>
        /// <returns></returns> 
        private static string GetOrderByExpressionFromExtendedPropertyPath(string extendedPropertyValuePath, string columnName, string orderBy, string additionalConditions = null)
        {
            var splits= extendedPropertyValuePath.Split(new[] { "ExtendedPropertyValue" }, StringSplitOptions.None);
            // The path is cut at the "ExtendedPropertyValue" token, and a name filter is spliced
            // in before it. For example, "ExtendedProperties.ExtendedPropertyValue" with column
            // "Color" and "asc" becomes ExtendedProperties.FirstOrDefault(ExtendedProperty.Name ==
            // "Color").ExtendedPropertyValue asc. The path must contain the token, because
            // splits[1] is read.
            return $"{splits[0]}FirstOrDefault(ExtendedProperty.Name == \"{columnName}\"{(string.IsNullOrEmpty(additionalConditions) ? "" : additionalConditions)}).ExtendedPropertyValue{splits[1]} {orderBy}";
        }
        #endregion
        #region Auxilliary Methods  
        /// <summary>  
        /// Sorts the elements of a sequence in ascending or descending order according to a key.  
        /// </summary>  
        /// <typeparam name="T">Type of List</typeparam>  
        /// <typeparam name="TPropertyType">Type of property to sort on</typeparam>  
        /// <param name="collection">List of entity to sort</param>  
        /// <param name="sortDto">DTO for sorting</param>  
        /// <returns>Sorted list</returns>  
        public static IOrderedEnumerable<T> SortInternal<T, TPropertyType>(this IEnumerable<T> collection, SortOrderDto sortDto)
        {
            IOrderedEnumerable<T> sorted = null;
            var parameter = Expression.Parameter(typeof(T), "p");
            // The column name must be a public property of T. TPropertyType must be that
            // property's exact type, or building the lambda throws.
            var lambda = Expression.Lambda<Func<T, TPropertyType>>(Expression.Property(parameter, sortDto.ColumnName), parameter);
            if (sortDto.ColumnOrder == SortOrderDto.SortOrder.Desc)
            {
                // The key selector is compiled on every call, so this sorts in memory rather than
                // translating to a query.
                sorted = Enumerable.OrderByDescending(collection, lambda.Compile());
            }
            else
            {
                sorted = Enumerable.OrderBy(collection, lambda.Compile());
            }
            return sorted;
        }

        /// <summary>  
        /// Sorts the elements of a sequence in ascending or descending order according to a key after SortInternal has been called. 
        /// Each call to ThenSort will sort within the given group of sorted elements from the previous call to SortInternal/ThenSort. 
        /// </summary>  
        /// <typeparam name="T">Type of List</typeparam>  
        /// <typeparam name="TPropertyType">Type of property to sort on</typeparam>  
        /// <param name="collection">List of entity to sort</param>  
        /// <param name="sortDto">DTO for sorting</param>  
        /// <returns>Sorted list</returns>  
        public static IOrderedEnumerable<T> ThenSortInternal<T, TPropertyType>(this IOrderedEnumerable<T> collection, SortOrderDto sortDto)
        {
            IOrderedEnumerable<T> sorted = null;
            var parameter = Expression.Parameter(typeof(T), "p");
            var lambda = Expression.Lambda<Func<T, TPropertyType>>(Expression.Property(parameter, sortDto.ColumnName), parameter);
            if (sortDto.ColumnOrder == SortOrderDto.SortOrder.Desc)
            {
                // ThenBy keeps the earlier ordering as the primary key and only orders within
                // ties.
                sorted = Enumerable.ThenByDescending(collection, lambda.Compile());
            }
            else
            {
                sorted = Enumerable.ThenBy(collection, lambda.Compile());
            }
            return sorted;
        }


        #endregion  
    }
}
