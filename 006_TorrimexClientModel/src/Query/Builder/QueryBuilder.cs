using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Torrimex.Client.Model.Query.Builder
{
    /// <summary>
    /// Builds an OData query ($top, $skip, $filter, $orderby) from property lambdas. Terms join in
    /// the order they are added: And, Or and Not join a term to what came before it, a group joins
    /// with the operator it was opened with, and the first term of the query or of a group takes
    /// no operator. For example NewQuery(x => x.Name, "a").OrOpenGroup().And(x => x.Active, true)
    /// .And(x => x.Code, "b").CloseGroup() gives "Name eq 'a' or (Active eq true and Code eq 'b')".
    /// </summary>
    public class QueryBuilder<T> where T : class
    {
        private readonly List<FilterExpression> _filters = new List<FilterExpression>();
        private readonly List<OrderExpression> _orders = new List<OrderExpression>();
        private int _take = QueryConstant.DEFAULT_TAKE;

        private QueryBuilder()
        {
        }

        public static QueryBuilder<T> NewQuery() => new QueryBuilder<T>();

        public static QueryBuilder<T> NewQuery<TProperty>(Expression<Func<T, TProperty>> property, TProperty value,
            ComparisonOperator op = ComparisonOperator.Equals) => new QueryBuilder<T>().And(property, value, op);

        /// <summary>
        /// Filters on a property found by reflection; the value is written by its runtime type.
        /// </summary>
        public static QueryBuilder<T> NewQuery<TProperty>(PropertyInfo property, TProperty value,
            ComparisonOperator op = ComparisonOperator.Equals) =>
            new QueryBuilder<T>().Add(LogicalOperator.And, property.Name, value, op);

        public QueryBuilder<T> And<TProperty>(Expression<Func<T, TProperty>> property, TProperty value,
            ComparisonOperator op = ComparisonOperator.Equals) => Add(LogicalOperator.And, PropertyPath(property.Body), value, op);

        public QueryBuilder<T> Or<TProperty>(Expression<Func<T, TProperty>> property, TProperty value,
            ComparisonOperator op = ComparisonOperator.Equals) => Add(LogicalOperator.Or, PropertyPath(property.Body), value, op);

        /// <summary>
        /// Joins the negated term with "and", for example "and not (State eq 'Sold')".
        /// </summary>
        public QueryBuilder<T> Not<TProperty>(Expression<Func<T, TProperty>> property, TProperty value,
            ComparisonOperator op = ComparisonOperator.Equals) => Add(LogicalOperator.Not, PropertyPath(property.Body), value, op);

        /// <summary>
        /// Same as AndOpenGroup.
        /// </summary>
        public QueryBuilder<T> OpenGroup() => AndOpenGroup();

        public QueryBuilder<T> AndOpenGroup() => AddGroup("and");

        public QueryBuilder<T> OrOpenGroup() => AddGroup("or");

        /// <summary>
        /// A group left open is closed at the end; a close with no open group is ignored, and a
        /// group with no terms is left out.
        /// </summary>
        public QueryBuilder<T> CloseGroup()
        {
            _filters.Add(new FilterExpression { Operator = LogicalOperator.CloseGroup });
            return this;
        }

        /// <summary>
        /// Page size; without a call the page holds QueryConstant.DEFAULT_TAKE records.
        /// </summary>
        public QueryBuilder<T> Take(int take)
        {
            _take = take;
            return this;
        }

        /// <summary>
        /// Asks for every matching record in one page.
        /// </summary>
        public QueryBuilder<T> TakeAll() => Take(int.MaxValue);

        /// <summary>
        /// Orders are applied in the order they are added.
        /// </summary>
        public QueryBuilder<T> OrderBy<TProperty>(Expression<Func<T, TProperty>> property, OrderOperator op = OrderOperator.Asc)
        {
            _orders.Add(new OrderExpression { Expression = PropertyPath(property.Body), Operator = op });
            return this;
        }

        /// <summary>
        /// The first page of the query, starting at record 0.
        /// </summary>
        public IRestQuery<T> Build()
        {
            var index = 0;
            var filter = GroupText(ref index, true);
            var order = string.Join(",", _orders.Select(o => o.Expression + (o.Operator == OrderOperator.Desc ? " desc" : " asc")));
            return new UriQuery<T>(QueryStrings.Filter(filter), QueryStrings.OrderBy(order), _take, 0, "");
        }

        private QueryBuilder<T> Add(LogicalOperator logicalOperator, string path, object value, ComparisonOperator op)
        {
            _filters.Add(new FilterExpression { Operator = logicalOperator, Expression = Term(path, value, op) });
            return this;
        }

        private QueryBuilder<T> AddGroup(string joiner)
        {
            _filters.Add(new FilterExpression { Operator = LogicalOperator.OpenGroup, Expression = joiner });
            return this;
        }

        /// <summary>
        /// Joins the terms from index up to the matching CloseGroup, and leaves index on it.
        /// </summary>
        private string GroupText(ref int index, bool topLevel)
        {
            var text = "";
            for (; index < _filters.Count; index++)
            {
                var filter = _filters[index];
                string part;
                string joiner;
                switch (filter.Operator)
                {
                    case LogicalOperator.CloseGroup:
                        if (topLevel)
                            continue;
                        return text;
                    case LogicalOperator.OpenGroup:
                        index++;
                        var inner = GroupText(ref index, false);
                        if (inner.Length == 0)
                            continue;
                        part = "(" + inner + ")";
                        joiner = filter.Expression;
                        break;
                    case LogicalOperator.Not:
                        part = "not (" + filter.Expression + ")";
                        joiner = "and";
                        break;
                    case LogicalOperator.Or:
                        part = filter.Expression;
                        joiner = "or";
                        break;
                    default:
                        part = filter.Expression;
                        joiner = "and";
                        break;
                }

                text = text.Length == 0 ? part : text + " " + joiner + " " + part;
            }

            return text;
        }

        private static string Term(string path, object value, ComparisonOperator op)
        {
            switch (op)
            {
                case ComparisonOperator.NotEquals:
                    return $"{path} ne {Literal(value)}";
                case ComparisonOperator.GreaterThan:
                    return $"{path} gt {Literal(value)}";
                case ComparisonOperator.GreaterThanOrEqual:
                    return $"{path} ge {Literal(value)}";
                case ComparisonOperator.LessThan:
                    return $"{path} lt {Literal(value)}";
                case ComparisonOperator.LessThanOrEqual:
                    return $"{path} le {Literal(value)}";
                case ComparisonOperator.Contains:
                case ComparisonOperator.ContainsWord:
                case ComparisonOperator.ContainsAll:
                case ComparisonOperator.ContainsAny:
                case ComparisonOperator.ContainsOne:
                case ComparisonOperator.Like:
                    return $"contains({path},{Literal(value)})";
                case ComparisonOperator.DoesNotContain:
                    return $"not contains({path},{Literal(value)})";
                case ComparisonOperator.StartsWith:
                case ComparisonOperator.StartOf:
                    return $"startswith({path},{Literal(value)})";
                case ComparisonOperator.EndsWith:
                case ComparisonOperator.EndOf:
                    return $"endswith({path},{Literal(value)})";
                case ComparisonOperator.ContainedIn when value is IEnumerable values && !(value is string):
                    return $"{path} in ({string.Join(",", values.Cast<object>().Select(Literal))})";
                default:
                    return $"{path} eq {Literal(value)}";
            }
        }

        /// <summary>
        /// Writes a value as an OData literal: strings and enum names quoted (a quote doubled),
        /// Guids bare, dates in UTC ISO 8601 and numbers in the invariant culture.
        /// </summary>
        private static string Literal(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case bool flag:
                    return flag ? "true" : "false";
                case Guid guid:
                    return guid.ToString();
                case DateTimeOffset date:
                    return date.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'", CultureInfo.InvariantCulture);
                case DateTime date:
                    return Literal(date.Kind == DateTimeKind.Unspecified
                        ? new DateTimeOffset(DateTime.SpecifyKind(date, DateTimeKind.Utc))
                        : new DateTimeOffset(date));
                case Enum enumValue:
                    return "'" + enumValue + "'";
                case IFormattable number:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Literal(value.ToString());
            }
        }

        /// <summary>
        /// Turns a lambda body into an OData path: x => x.Sku.Name gives "Sku/Name",
        /// x => x.Name.ToLower() gives "tolower(Name)" and x => x.A + x.B gives "concat(A,B)".
        /// </summary>
        private static string PropertyPath(Expression body)
        {
            switch (body)
            {
                case UnaryExpression unary when unary.NodeType == ExpressionType.Convert
                                                || unary.NodeType == ExpressionType.ConvertChecked:
                    return PropertyPath(unary.Operand);
                case MemberExpression member when member.Expression is ParameterExpression:
                    return member.Member.Name;
                case MemberExpression member when member.Member.Name == "Value"
                                                  && Nullable.GetUnderlyingType(member.Expression.Type) != null:
                    return PropertyPath(member.Expression);
                case MemberExpression member when member.Expression != null:
                    return PropertyPath(member.Expression) + "/" + member.Member.Name;
                case MethodCallExpression call when call.Object != null && call.Arguments.Count == 0:
                    switch (call.Method.Name)
                    {
                        case "ToLower":
                        case "ToLowerInvariant":
                            return $"tolower({PropertyPath(call.Object)})";
                        case "ToUpper":
                        case "ToUpperInvariant":
                            return $"toupper({PropertyPath(call.Object)})";
                        case "Trim":
                            return $"trim({PropertyPath(call.Object)})";
                    }
                    break;
                case BinaryExpression binary when binary.NodeType == ExpressionType.Add && binary.Type == typeof(string):
                    return $"concat({PropertyPath(binary.Left)},{PropertyPath(binary.Right)})";
                case ConstantExpression constant:
                    return Literal(constant.Value);
            }

            throw new ArgumentException($"Expression '{body}' cannot be written as a query property.");
        }
    }
}
