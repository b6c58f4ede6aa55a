/*
 * Wraps one fetched page in a query result. If the page holds exactly Take items, the same query
 * object is advanced past it and becomes the continuation; otherwise there is none. The list
 * overload reports the page size as the count, and the PageResult overload reports its Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Query
{
    public static class QueryExtensions
    {
        public static IRestQuery<T> Next<T>(this IRestQuery<T> query)
        {
            // Mutates the query in place and returns the same instance: Skip 0 with Take 50
            // becomes Skip 50.
            query.Skip = query.Skip + query.Take;
            return query;
        }

        public static IQueryResult<T> AsQueryResult<T>(this IList<T> entities, IRestQuery<T> query)
        {
            if (entities?.Count == query?.Take)
            {
                var next = query.Next();
                return new QueryResult<T>(entities, next, entities.Count);
            }

            return new QueryResult<T>(entities ?? new List<T>(), null, entities?.Count ?? 0);
        }

        public static IQueryResult<T> AsQueryResult<T>(this PageResult<T> result, IRestQuery<T> query)
        {
            if (result?.Items?.Count() == query?.Take)
            {
                var next = query.Next();

                return new QueryResult<T>(result.Items, next, result.Count);
            }

            return new QueryResult<T>(result?.Items ?? new List<T>(), null, result?.Count ?? 0);
        }
    }
}
