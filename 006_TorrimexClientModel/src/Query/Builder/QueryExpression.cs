using System.Linq.Expressions;
using System;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Query.Builder
{
    /// <summary>
    /// One entry of an advanced search: a rule (property, comparator and value) or a group
    /// bracket, whose condition ("And" or "Or") is carried in Property.
    /// </summary>
    public class QueryExpression
    {
        public QueryExpression(LogicalOperator logicalOperator, string property = null, string value = null,
            ComparisonType comparator = default)
        {
            LogicalOperator = logicalOperator;
            Property = property;
            Value = value;
            Comparator = comparator;
        }

        public LogicalOperator LogicalOperator { get; }
        public string Property { get; }
        public string Value { get; }
        public ComparisonType Comparator { get; }
    }

    public class FilterExpression
    {
        public string Expression { get; set; }
        public LogicalOperator Operator { get; set; }
    }

    public class OrderExpression
    {
        public string Expression { get; set; }
        public OrderOperator Operator { get; set; }
    }

    public class DistinctByExpression
    {
        
        public string DistinctExpression { get; set; }
        public string OrderByExpression { get; set; }
        public OrderOperator OrderOperator { get; set; }
    }

    public static class ExpressionBuilder
    {
        /// <summary>
        /// Member names are case-sensitive, and an unknown name throws. The property value is
        /// converted to object, so both value-type and reference-type properties work.
        /// </summary>
        public static Expression<Func<T, object>> BuildPropertyExpression<T>(string field)
        {
            //Name of the parameter in predicate
            var paramterName = "x";

            var param = Expression.Parameter(typeof(T), paramterName);
            //Expression for accessing given property
            Expression getProperty = Expression.Property(param, field.ToString());
            //Final expression for sorting passed property

            return Expression.Lambda<Func<T, object>>(Expression.Convert(getProperty, typeof(object)), param);
        }
    }
}
