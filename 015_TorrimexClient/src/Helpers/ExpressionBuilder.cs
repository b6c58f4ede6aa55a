/*
 * Builds a typed LINQ expression predicate from a value, a comparison kind and a property path
 * such as ("Orders", "Total"). BuildNavigationExpression walks the path one name at a time. A
 * plain member is followed directly, while a collection member starts a new parameter for its
 * element type and wraps the inner predicate in Enumerable.Any. At the last name, BuildComparsion
 * either converts the value to the property's type for a binary operator or builds a lower-cased
 * string method call. MakeLambda closes each level over the ParameterExpression that
 * ParameterVisitor finds inside that level's expression.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Torrimex.Client.Helpers
{
    public class ExpressionBuilder
    {
        private const string NullableGuidTypeName = "System.Nullable`1[[System.Guid, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]";
        private const string GuidTypeName = "System.Guid";
        private const string StringTypeName = "System.String";
        private const string IntegerTypeName = "System.Int32";
        private const string FloatTypeName = "System.Single";
        private const string DoubleTypeName = "System.Double";
        private const string BoolTypeName = "System.Boolean";
        private const string DateTimeTypeName = "System.DateTime";
        private const string NullableDateTimeTypeName = "System.Nullable`1[[System.DateTime, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]";

        /// <summary>
        /// The root parameter is named after T. Example: BuildPredicate&lt;Order&gt;(5, comparer,
        /// "Lines", "Qty") yields roughly Order =&gt; Order.Lines.Any(Line =&gt; Line.Qty op 5),
        /// provided Lines is a generic collection of Line.
        /// </summary>
        public static Expression<Func<T, bool>> BuildPredicate<T>(object value, ExpressionComparer comparer, params string[] properties)
        {
            var parameter = Expression.Parameter(typeof(T), typeof(T).Name);
            return (Expression<Func<T, bool>>)BuildNavigationExpression(parameter, comparer, value, properties);
        }

        private static Expression BuildNavigationExpression(Expression parameter, ExpressionComparer comparer, object value, params string[] properties)
        {
            Expression condition = null;

            // For a path of more than one name, the first name is accessed and the remaining names
            // are handled recursively against it.
            if (properties.Count() > 1)
            {
                parameter = Expression.Property(parameter, properties[0]);
                bool isList = typeof(IEnumerable).IsAssignableFrom(parameter.Type);
                Type childType = null;
                Expression navigationExpression;
                if (isList)
                {
                    // A collection's element type is taken from its first generic argument, so the
                    // member must be a generic collection. The new parameter becomes the inner
                    // lambda's parameter.
                    childType = parameter.Type.GetGenericArguments()[0];
                    navigationExpression = Expression.Parameter(childType, childType.Name);
                }
                else
                {
                    navigationExpression = parameter;
                }
                string[] subProperties = properties.Skip(1).ToArray();

                var innerExpression = BuildNavigationExpression(navigationExpression, comparer, value, subProperties);
                if (isList)
                {
                    condition = BuildSubQuery(parameter, childType, innerExpression);
                }
                else
                {
                    condition = innerExpression;
                }
            }
            else
            {
                condition = BuildCondition(parameter, properties[0], comparer, value);
            }

            return condition;
        }

        private static Expression BuildSubQuery(Expression parameter, Type childType, Expression predicate)
        {
            // Picks the Enumerable.Any overload that takes a predicate and closes it over the
            // element type. The outer lambda then uses the parameter found inside the collection
            // access.
            var anyMethod = typeof(Enumerable).GetMethods().Single(m => m.Name == "Any" && m.GetParameters().Length == 2);
            anyMethod = anyMethod.MakeGenericMethod(childType);
            predicate = Expression.Call(anyMethod, parameter, predicate);

            return MakeLambda(parameter, predicate);
        }

        private static Expression BuildCondition(Expression parameter, string property, ExpressionComparer comparer, object value)
        {
            // The last path name is looked up on the current expression's type by exact name.
            PropertyInfo propInfo = parameter.Type.GetProperty(property);
            MemberExpression left = Expression.Property(parameter, propInfo);
            var right = Expression.Constant(value);
            Expression predicate = BuildComparsion(left, comparer, right);
            return MakeLambda(parameter, predicate);
        }

        private static Expression BuildComparsion(Expression left, ExpressionComparer comparer, Expression right)
        {
            // String-style comparers on a non-string property fall back to equality.
            var stringComparers = new List<ExpressionComparer> { ExpressionComparer.Contains, ExpressionComparer.StartsWith, ExpressionComparer.EndsWith, ExpressionComparer.In };
            if (stringComparers.Contains(comparer) && left.Type != typeof(string))
            {
                comparer = ExpressionComparer.Equals;
            }
            if (!stringComparers.Contains(comparer))
            {
                // convert string value to right type
                string strVal = right.ToString();
                // A ConstantExpression of a string prints with surrounding quotes, which are
                // stripped here. Example: a constant "5" prints as "\"5\"", becomes "5" and parses
                // as int 5 for an int property.
                strVal = strVal.Replace("\"", "");
                var val = GetPropertyValue(strVal, left.Type);
                var convertedVal = Expression.Constant(val);
                // The comparer is cast directly to ExpressionType, so each non-string comparer
                // value must equal the matching ExpressionType value. Convert lets the constant
                // match nullable property types.
                return Expression.MakeBinary((ExpressionType)comparer, left, Expression.Convert(convertedVal, left.Type));
            }
            return BuildStringCondition(left, comparer, right);
        }

        private static Expression BuildStringCondition(Expression left, ExpressionComparer comparer, Expression right)
        {
            bool inverted = false;
            // In means the value contains the property's text: it runs as Contains with the
            // operands swapped.
            if (comparer == ExpressionComparer.In)
            {
                inverted = true;
                comparer = ExpressionComparer.Contains;
            }
            // The string method is chosen by the comparer's enum name among one-parameter string
            // methods. Both sides are lower-cased, which makes the match case-insensitive.
            var method = typeof(string).GetMethods().Single(m =>
                m.Name.Equals(Enum.GetName(typeof(ExpressionComparer), comparer)) &&
                m.GetParameters().Count() == 1);
            var toLower = typeof(string).GetMethods().Single(m =>
                m.Name.Equals("ToLower") &&
                m.GetParameters().Count() == 0);
            left = Expression.Call(left, toLower);
            right = Expression.Call(right, toLower);
            if (inverted)
            {
                return Expression.Call(right, method, new Expression[] { left });
            }
            return Expression.Call(left, method, new Expression[] { right });
        }

        /// <summary>
        /// The visitor records the ParameterExpression inside the given expression, so for a member
        /// chain such as x.A.B the lambda is built over x.
        /// </summary>
        private static Expression MakeLambda(Expression parameter, Expression predicate)
        {
            var pVisitor = new ParameterVisitor();
            pVisitor.Visit(parameter);
            var param = pVisitor.Parameter;
            return Expression.Lambda(predicate, (ParameterExpression)param);
        }

        private static object GetPropertyValue(string value, Type propertyType)
        {            
            object retValue = null;

            string propertyTypeName = propertyType.FullName;
            // Any generic type is handled by its first type argument, so nullable properties
            // convert as their underlying type.
            if (propertyType.GenericTypeArguments.Length > 0)
            {
                propertyTypeName = propertyType.GenericTypeArguments[0].FullName;
            }
            
            switch (propertyTypeName)
            {
                case BoolTypeName:
                    var bVal = false;
                    if (bool.TryParse(value, out bVal))
                    {
                        retValue = bVal;
                    }
                    break;
                case DateTimeTypeName:
                    var dateVal = DateTime.MinValue;
                    if (DateTime.TryParse(value, out dateVal))
                    {
                        // An unspecified kind is stamped as UTC without shifting the clock time;
                        // other kinds are converted to UTC.
                        if (dateVal.Kind == DateTimeKind.Unspecified)
                        {
                            retValue = DateTime.SpecifyKind(dateVal, DateTimeKind.Utc);
                        } else
                        {
                            retValue = dateVal.ToUniversalTime();
                        }
                    }
                    break;
                case DoubleTypeName:
                    var doubleVal = 0.0;
                    if (double.TryParse(value, out doubleVal))
                    {
                        retValue = doubleVal;
                    }
                    break;
                case FloatTypeName:
                    var floatVal = 0.0f;
                    if (float.TryParse(value, out floatVal))
                    {
                        retValue = floatVal;
                    }
                    break;
                case GuidTypeName:
                    var guidVal = Guid.Empty;
                    if (Guid.TryParse(value, out guidVal))
                    {
                        retValue = guidVal;
                    }
                    break;
                case IntegerTypeName:
                    var intVal = 0;
                    if (int.TryParse(value, out intVal))
                    {
                        retValue = intVal;
                    }
                    break;
                // Strings and unlisted types keep the raw text. A typed value that fails to parse
                // returns null.
                default:
                    retValue = value;
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Keeps the last ParameterExpression visited. The expressions built here contain a single
        /// parameter per level, which MakeLambda relies on.
        /// </summary>
        private class ParameterVisitor : ExpressionVisitor
        {
            public Expression Parameter { get; private set; }
            protected override Expression VisitParameter(ParameterExpression node)
            {
                this.Parameter = node;
                return node;
            }

        }

    }
}
