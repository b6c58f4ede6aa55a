using System;
using System.Linq.Expressions;

namespace Torrimex.Client.Helpers
{
    /// <summary>
    /// Joins predicates into one expression over a single parameter, so that a LINQ provider such
    /// as EF Core can still translate the result.
    /// </summary>
    public static class PredicateBuilder
    {
        /// <summary>
        /// The predicate itself, as the seed of a chain of joins.
        /// </summary>
        public static Expression<Func<T, bool>> Create<T>(Expression<Func<T, bool>> predicate) => predicate;

        /// <summary>
        /// Both must hold; a null side gives the other.
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right) =>
            Join(left, right, Expression.AndAlso);

        /// <summary>
        /// Either must hold; a null side gives the other.
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right) =>
            Join(left, right, Expression.OrElse);

        /// <summary>
        /// The predicate must not hold.
        /// </summary>
        public static Expression<Func<T, bool>> Not<T>(this Expression<Func<T, bool>> predicate) =>
            Expression.Lambda<Func<T, bool>>(Expression.Not(predicate.Body), predicate.Parameters);

        private static Expression<Func<T, bool>> Join<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right,
            Func<Expression, Expression, BinaryExpression> join)
        {
            if (left == null || right == null)
            {
                return left ?? right;
            }

            var rightBody = new ParameterSwap(right.Parameters[0], left.Parameters[0]).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(join(left.Body, rightBody), left.Parameters);
        }

        private sealed class ParameterSwap : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterSwap(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node) => node == _from ? _to : node;
        }
    }
}
