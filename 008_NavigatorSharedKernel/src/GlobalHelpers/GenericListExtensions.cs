/*
 * Extension helpers for sequences, collections and IQueryable sources: CSV export through
 * CsvHelper, removing duplicates by a key, appending with or without a duplicate check, and
 * splitting into fixed-size chunks. Several methods build expression trees from property names.
 * GetPropertyExpression resolves dotted paths for DistinctOn, and GetPropertySelector feeds the
 * string overload of DistinctBy. GeneralPropertyComparer is the equality rule behind every
 * DistinctBy overload and compares items only by the value a selector extracts. Nothing here keeps
 * state between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using CsvHelper;
using CsvHelper.TypeConversion;

namespace Navigator.SharedKernel.GlobalHelpers
{
    public static class GenericListExtensions
    {
        /// <summary>
        /// Writes a header row built from T's members, then one row per item, and returns the
        /// encoded text as bytes, so an empty source still yields the header row.
        /// </summary>
        public static byte[] GetCsvExport<T>(this IEnumerable<T> source)
        {
            // The memory stream outlives the writers so its buffer can still be read after they
            // are disposed, and MemoryStream.ToArray works even after the StreamWriter has closed
            // it.
            using (var memoryStream = new MemoryStream())
            {
                // Leaving this block disposes the writers, which flushes buffered text into the
                // memory stream before ToArray reads it.
                using (var streamWriter = new StreamWriter(memoryStream))
                using (var csvWriter = new CsvWriter(streamWriter))
                {
                    // One format serves all four date types: day/month/year, 24-hour time, and zz,
                    // which writes the offset as a sign and two hour digits with no minutes.
                    TypeConverterOptions typeOptions = new TypeConverterOptions { Formats = new[] { "dd/MM/yyyy HH:mm:sszz" } };
                    csvWriter.Configuration.TypeConverterOptionsCache.AddOptions<DateTime>(typeOptions);
                    csvWriter.Configuration.TypeConverterOptionsCache.AddOptions<DateTime?>(typeOptions);
                    csvWriter.Configuration.TypeConverterOptionsCache.AddOptions<DateTimeOffset>(typeOptions);
                    csvWriter.Configuration.TypeConverterOptionsCache.AddOptions<DateTimeOffset?>(typeOptions);
                    // The record is ended right after the header so the column names stand on a
                    // line of their own ahead of the data rows.
                    csvWriter.WriteHeader<T>();
                    csvWriter.NextRecord();
                    csvWriter.WriteRecords(source);
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Appends every item of source in order: a List destination takes the bulk List.AddRange
        /// path, and any other collection gets one Add call per item.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> destination,
            IEnumerable<T> source)
        {
            var list = destination as List<T>;

            if (list != null)
            {
                list.AddRange(source);
            }
            else
            {
                foreach (T item in source)
                {
                    destination.Add(item);
                }
            }
        }
        /// <summary>
        /// Two items count as duplicates when their selected keys are equal or both null, as
        /// decided by GeneralPropertyComparer.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> property)
        {
            var comparer = new GeneralPropertyComparer<T, TKey>(property);
            return items.Distinct(comparer);
        }
        
        /// <summary>
        /// The comparer reaches Queryable.Distinct as an object, not as an expression, so the query
        /// provider decides how it is applied.
        /// </summary>
        public static IQueryable<T> DistinctBy<T, TKey>(this IQueryable<T> items, Func<T, TKey> property)
        {
            var comparer = new GeneralPropertyComparer<T, TKey>(property);
            return items.Distinct(comparer);
        }

        /// <summary>
        /// GetPropertySelector boxes value-type properties to object, and the comparer then calls
        /// object.Equals, so boxed keys such as 5 and 5 still match by value.
        /// </summary>
        public static IQueryable<T> DistinctBy<T>(this IQueryable<T> items, string propertyName)
        {
            var comparer = new GeneralPropertyComparer<T, object>(GetPropertySelector<T>(propertyName).Compile());
            return items.Distinct(comparer);
        }
        
            
        /// <summary>
        /// Builds query.GroupBy(e =&gt; key, (k, g) =&gt; g.OrderBy(e =&gt;
        /// order).FirstOrDefault()) at runtime and returns one element for each distinct value of
        /// propertyToDistinctOn; both names may be dotted paths. When sortAscending is false,
        /// OrderByDescending is used and each group yields its element with the largest order
        /// value. With no order property, each group yields whichever element comes first.
        /// </summary>
        public static IQueryable DistinctOn(this IQueryable query, string propertyToDistinctOn, string propertyToOrderBy, bool sortAscending)
        {
            var param = Expression.Parameter(query.ElementType, "e");

            var distinctExpression = GetPropertyExpression(param, propertyToDistinctOn);

            var lam1 = Expression.Lambda(distinctExpression, param);

            // k and g are the parameters of the GroupBy result selector: the key, typed as the key
            // property, and the group's elements as an IEnumerable of the element type.
            var k = Expression.Parameter(lam1.Body.Type, "k");
            var g = Expression.Parameter(typeof(IEnumerable<>)
                .MakeGenericType(query.ElementType), "g");

            if (!string.IsNullOrEmpty(propertyToOrderBy))
            {
                var orderByExpression = GetPropertyExpression(param, propertyToOrderBy);

                var lam2 = Expression.Lambda(orderByExpression, param);


                // Enumerable methods are called here, not Queryable ones, because g is an
                // IEnumerable inside the result selector.
                var orderByCall = Expression.Call(
                    typeof(Enumerable),
                    sortAscending ? "OrderBy" : "OrderByDescending",
                    new Type[] { query.ElementType, orderByExpression.Type },
                    g,
                    Expression.Lambda(orderByExpression, lam2.Parameters)
                    );


                var firstCall = Expression.Call(
                    typeof(Enumerable),
                    "FirstOrDefault",
                    new Type[] { query.ElementType },
                    orderByCall);

                var lam3 = Expression.Lambda(firstCall, k, g);

                // The type arguments are source, key and result; the result type equals the
                // element type because FirstOrDefault returns one element.
                var groupCall = Expression.Call(
                    typeof(Queryable),
                    "GroupBy",
                    new Type[] { param.Type, k.Type, firstCall.Type },
                    query.Expression, lam1, lam3);

                return query.Provider.CreateQuery(groupCall);
            }
            else
            {
                var firstCall = Expression.Call(
                    typeof(Enumerable),
                    "FirstOrDefault",
                    new Type[] { query.ElementType },
                    g);

                var lam3 = Expression.Lambda(firstCall, k, g);

                var groupCall = Expression.Call(
                    typeof(Queryable),
                    "GroupBy",
                    new Type[] { param.Type, k.Type, firstCall.Type },
                    query.Expression, lam1, lam3);

                return query.Provider.CreateQuery(groupCall);
            }
        }

        /// <summary>
        /// Resolves a dotted path by recursion: for Customer.Address.City it builds e.Customer,
        /// then recurses with Address.City on that expression and ends at e.Customer.Address.City.
        /// An unknown segment makes Expression.Property throw.
        /// </summary>
        public static MemberExpression GetPropertyExpression(Expression e, string propertyName)
        {
            var props = propertyName.Split('.').ToList();

            var propExp = Expression.Property(e, props[0]);

            if (props.Count > 1)
            {
                props.RemoveAt(0);

                return GetPropertyExpression(propExp, string.Join(".", props));
            }
            else
            {
                return propExp;
            }
        }

        /// <summary>
        /// Builds the same GroupBy tree as the untyped DistinctOn, and CreateQuery&lt;T&gt; keeps T
        /// as the element type.
        /// </summary>
        public static IQueryable<T> DistinctOn<T>(this IQueryable<T> query, string propertyToDistinctOn, string propertyToOrderBy, bool sortAscending)
        {
            var param = Expression.Parameter(query.ElementType, "e");

            var distinctExpression = GetPropertyExpression(param, propertyToDistinctOn);

            var lam1 = Expression.Lambda(distinctExpression, param);

            var k = Expression.Parameter(lam1.Body.Type, "k");
            var g = Expression.Parameter(typeof(IEnumerable<>)
                .MakeGenericType(query.ElementType), "g");

            if (!string.IsNullOrEmpty(propertyToOrderBy))
            {
                var orderByExpression = GetPropertyExpression(param, propertyToOrderBy);

                var lam2 = Expression.Lambda(orderByExpression, param);


                var orderByCall = Expression.Call(
                    typeof(Enumerable),
                    sortAscending ? "OrderBy" : "OrderByDescending",
                    new Type[] { query.ElementType, orderByExpression.Type },
                    g,
                    Expression.Lambda(orderByExpression, lam2.Parameters)
                    );


                var firstCall = Expression.Call(
                    typeof(Enumerable),
                    "FirstOrDefault",
                    new Type[] { query.ElementType },
                    orderByCall);

                var lam3 = Expression.Lambda(firstCall, k, g);

                var groupCall = Expression.Call(
                    typeof(Queryable),
                    "GroupBy",
                    new Type[] { param.Type, k.Type, firstCall.Type },
                    query.Expression, lam1, lam3);

                return query.Provider.CreateQuery<T>(groupCall);
            }
            else
            {
                var firstCall = Expression.Call(
                    typeof(Enumerable),
                    "FirstOrDefault",
                    new Type[] { query.ElementType },
                    g);

                var lam3 = Expression.Lambda(firstCall, k, g);

                var groupCall = Expression.Call(
                    typeof(Queryable),
                    "GroupBy",
                    new Type[] { param.Type, k.Type, firstCall.Type },
                    query.Expression, lam1, lam3);

                return query.Provider.CreateQuery<T>(groupCall);
            }
        }

        /// <summary>
        /// Equals and GetHashCode both run the same selector, so items with equal keys also produce
        /// equal hash codes.
        /// </summary>
        public class GeneralPropertyComparer<T, TKey> : IEqualityComparer<T>
        {
            private Func<T, TKey> expr { get; set; }
            public GeneralPropertyComparer(Func<T, TKey> expr)
            {
                this.expr = expr;
            }
            /// <summary>
            /// TKey must be exactly the property's type, because Expression.Lambda rejects a body
            /// of any other type.
            /// </summary>
            public GeneralPropertyComparer(string propName)
            {
                var parameter = Expression.Parameter(typeof(T), "x");
                var selector = Expression.Lambda<Func<T, TKey>>(Expression.Property(parameter, propName.ToString()), parameter);
          
                expr= selector.Compile();
            }
            /// <summary>
            /// If both keys are null the result is true, if only one is null it is false, and
            /// otherwise the left key's own Equals override decides.
            /// </summary>
            public bool Equals(T left, T right)
            {
                //Get values from Compiled expression
                var leftResult = expr.Invoke(left);
                var rightResult = expr.Invoke(right);

                //If both are NULL then return True
                if (leftResult == null && rightResult == null)
                    return true;

                //Return XOR
                return leftResult == null ^ rightResult == null ? false : leftResult.Equals(rightResult);
            }
            /// <summary>
            /// Null keys hash to 0, which matches Equals treating two null keys as equal.
            /// </summary>
            public int GetHashCode(T obj)
            {
                var result = expr.Invoke(obj);
                return result == null ? 0 : result.GetHashCode();
            }
        }
        /// <summary>
        /// The matches are copied to a list first so the collection is not changed while Where is
        /// still enumerating it; each Remove then drops one equal item.
        /// </summary>
        public static void RemoveBy<T>(this ICollection<T> items, Func<T, bool> property)
        {
            items.Where(property).ToList().ForEach(x => items.Remove(x));
        }

        /// <summary>
        /// Value-type properties are wrapped in a Convert to object because the body of a
        /// Func&lt;T, object&gt; lambda must be a reference type; reference-type properties need no
        /// conversion.
        /// </summary>
        public static Expression<Func<T, object>> GetPropertySelector<T>(string propertyName)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            Expression conversion = Expression.Property(parameter, propertyName.ToString());
            if (conversion.Type.IsValueType)
                conversion = Expression.Convert(conversion, typeof(object));
            return Expression.Lambda<Func<T, object>>(conversion, parameter);
        }
        
        public static Expression<Func<T, TKey>> GetPropertySelector<T, TKey>(string propertyName)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            return Expression.Lambda<Func<T, TKey >> (Expression.Property(parameter, propertyName.ToString()), parameter);
            
        }

        /// <summary>
        /// Returns true only when value was added. With no comparer, the list's own Contains
        /// applies default equality; otherwise LINQ Contains uses the comparer. Both are linear
        /// scans.
        /// </summary>
        public static bool AddUnique<T>(this List<T> list, T value, IEqualityComparer<T> equalityComparer = null)
        {
            if (equalityComparer == null && !list.Contains(value) || equalityComparer != null && !list.Contains(value, equalityComparer))
            {
                list.Add(value);
                return true;
            }
            return false;
        }

        public static bool AddUnique<T>(this IList<T> list, T value, IEqualityComparer<T> equalityComparer = null)
        {
            if (equalityComparer == null && !list.Contains(value) || equalityComparer != null && !list.Contains(value, equalityComparer))
            {
                list.Add(value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each value is checked against the list as it grows, so duplicates within values are
        /// dropped too: adding 1, 2, 2 to an empty list leaves 1, 2.
        /// </summary>
        public static void AddRangeUnique<T>(this List<T> list, IEnumerable<T> values, IEqualityComparer<T> equalityComparer = null)
        {
            foreach (var value in values)
            {
                if (equalityComparer == null && !list.Contains(value) || equalityComparer != null && !list.Contains(value, equalityComparer))
                {
                    list.Add(value);
                }
            }
        }

        public static void AddRangeUnique<T>(this IList<T> list, IEnumerable<T> values, IEqualityComparer<T> equalityComparer = null)
        {
            foreach (var value in values)
            {
                if (equalityComparer == null && !list.Contains(value) || equalityComparer != null && !list.Contains(value, equalityComparer))
                {
                    list.Add(value);
                }
            }
        }

        /// <summary>
        /// Groups items by index / chunkSize: five items with chunkSize 2 get keys 0, 0, 1, 1, 2
        /// and form [a,b], [c,d], [e], in source order, with only the last chunk short. chunkSize
        /// must be positive, because zero makes the integer division throw.
        /// </summary>
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }

        /// <summary>
        /// Nothing runs until the result is enumerated; then GroupBy reads the whole source before
        /// yielding the first chunk.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> ChunkBy<T>(this IEnumerable<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value));
        }
    }
}
