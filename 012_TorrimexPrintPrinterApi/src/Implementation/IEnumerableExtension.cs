/*
 * Provides UnionOn, which copies the first sequence and then appends each item of the second
 * sequence only if no item already in the result has an equal value of one chosen property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public static class IEnumerableExtension
    {
        /// <summary>
        /// The expression must be a plain member access such as x =&gt; x.Id, because its body is
        /// cast to MemberExpression. Duplicates already inside first are kept, and the output order
        /// is all of first followed by the accepted items of second.
        /// </summary>
        public static IEnumerable<TSource> UnionOn<TSource, TProperty>(this IEnumerable<TSource> first,
            Expression<System.Func<TSource, TProperty>> expression, IEnumerable<TSource> second)
        {
            List<TSource> results = new List<TSource>();
            results.AddRange(first);

            // The queryable wraps the results list itself, so each query also sees items added
            // earlier in the loop. Repeats within second are dropped as well: first [Id=1] with
            // second [Id=1, Id=2, Id=2] gives [Id=1, Id=2].
            var items = results.AsQueryable();
            foreach (var fsSecondItem in second.ToList())
            {
                var property = expression.Compile().Invoke(fsSecondItem);
                var parameter = Expression.Parameter(typeof(TSource), "x");
                var prop = ((MemberExpression) expression.Body).Member.Name;
                var propertyExpr = Expression.Property(parameter, prop);
                // The constant is typed to the property's type, so Expression.Equal applies that
                // type's equality. Strings compare by value, while reference types without an ==
                // operator compare by reference.
                var valExpr = Expression.Constant(property, propertyExpr.Type);
                var comparisonExpr = Expression.Equal(propertyExpr, valExpr);
                var methodCallExpr = Expression.Call(typeof(Queryable),
                    "Where",
                    new[] {items.ElementType},
                    items.Expression,
                    Expression.Lambda<System.Func<TSource, bool>>(comparisonExpr, new[] {parameter}));
                var query = items.Provider.CreateQuery<TSource>(methodCallExpr);
                // The second item is added only when no existing result has the same property
                // value.
                if (!query.ToList().Any())
                {
                    results.Add(fsSecondItem);
                }
            }
            

            return results;
        }
    }
}
