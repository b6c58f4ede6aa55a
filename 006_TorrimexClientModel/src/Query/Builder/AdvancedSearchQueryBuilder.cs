/*
 * Builds a nested And/Or search filter for entities of type T as a flat list of entries, then
 * turns that list into a tree of CustomDetailedQueryDto groups. A factory opens the root group,
 * AddParameter appends rules whose values are rendered as invariant strings, and OpenAndGroup,
 * OpenOrGroup and CloseGroup bracket nested groups. The entry list is the builder's only state,
 * and it is only ever appended to. Build reads the first entry for the root condition and walks
 * the rest recursively, so the order of calls is the structure of the query. Lambda-based rules
 * are first checked by Validate against T's properties, and the extension class maps template data
 * types to the extended-property enums used to form property paths.
 */
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Torrimex.Client.Model.Enums;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Globalization;

namespace Torrimex.Client.Model.Query.Builder
{
    /// <summary>
    /// The constructor is private, so instances come only from the static NewAndQuery and
    /// NewOrQuery factories, and the first entry is therefore always an opened root group.
    /// </summary>
    public class AdvancedSearchQueryBuilder<T> where T : class
    {
        /// <summary>
        /// Rules and group brackets are interleaved in call order; an entry's position alone
        /// decides which group it belongs to when Build walks the list.
        /// </summary>
        private readonly IList<QueryExpression> _queryExpressions = new List<QueryExpression>();

        private AdvancedSearchQueryBuilder() { }

        #region And Query
        /// <summary>
        /// Opens the root And group with no rule; if nothing is added afterwards, Build sees a
        /// single entry and returns a DTO with no rules and the default condition.
        /// </summary>
        public static AdvancedSearchQueryBuilder<T> NewAndQuery()
        {
            var queryBuilder = new AdvancedSearchQueryBuilder<T>();
            queryBuilder.OpenAndGroup();
            return queryBuilder;
        }

        /// <summary>
        /// Opens the root And group and adds the first rule from a property lambda, which Validate
        /// checks against T; later AddParameter calls join this same group until a nested group is
        /// opened.
        /// </summary>
        public static AdvancedSearchQueryBuilder<T> NewAndQuery<TProperty>(Expression<Func<T, TProperty>> propertyLambda, TProperty value, ComparisonType op)
        {
            var queryBuilder = new AdvancedSearchQueryBuilder<T>();
            queryBuilder.OpenAndGroup()
                .AddParameter(propertyLambda, value, op);
            return queryBuilder;
        }

        /// <summary>
        /// The PropertyInfo is used as given, with no check that it belongs to T; only its Name
        /// becomes the rule's property path.
        /// </summary>
        public static AdvancedSearchQueryBuilder<T> NewAndQuery<TProperty>(PropertyInfo propInfo, TProperty value, ComparisonType op)
        {
            var queryBuilder = new AdvancedSearchQueryBuilder<T>();
            queryBuilder.OpenAndGroup()
                .AddParameter(propInfo, value, op);
            return queryBuilder;
        }

        /// <summary>
        /// Routes to the string-name AddParameter, so the name is not checked against T and the
        /// value's runtime type chooses the string format.
        /// </summary>
        public static AdvancedSearchQueryBuilder<T> NewAndQuery<TProperty>(string propName, TProperty value, ComparisonType op)
        {
            var queryBuilder = new AdvancedSearchQueryBuilder<T>();
            queryBuilder.OpenAndGroup()
                .AddParameter(propName, value, op);
            return queryBuilder;
        }
        #endregion

        #region Or Clause
        /// <summary>
        /// Same as NewAndQuery, but the root group combines its rules with Or.
        /// </summary>
        public static AdvancedSearchQueryBuilder<T> NewOrQuery()
        {
            var queryBuilder = new AdvancedSearchQueryBuilder<T>();
            queryBuilder.OpenOrGroup();
            return queryBuilder;
        }

        /// <summary>
        /// The lambda is validated exactly as in the And variant; only the root group's condition
        /// differs.
        /// </summary>
        public static AdvancedSearchQueryBuilder<T> NewOrQuery<TProperty>(Expression<Func<T, TProperty>> propertyLambda, TProperty value, ComparisonType op)
        {
            var queryBuilder = new AdvancedSearchQueryBuilder<T>();
            queryBuilder.OpenOrGroup()
                .AddParameter(propertyLambda, value, op);
            return queryBuilder;
        }

        public static AdvancedSearchQueryBuilder<T> NewOrQuery<TProperty>(PropertyInfo propInfo, TProperty value, ComparisonType op)
        {
            var queryBuilder = new AdvancedSearchQueryBuilder<T>();
            queryBuilder.OpenOrGroup()
                .AddParameter(propInfo, value, op);
            return queryBuilder;
        }

        public static AdvancedSearchQueryBuilder<T> NewOrQuery<TProperty>(string propName, TProperty value, ComparisonType op)
        {
            var queryBuilder = new AdvancedSearchQueryBuilder<T>();
            queryBuilder.OpenOrGroup()
                .AddParameter(propName, value, op);
            return queryBuilder;
        }
        #endregion

        /// <summary>
        /// Rules are always stored with LogicalOperator.And; the combining condition comes from the
        /// enclosing group, not from the rule. A null value is stored as the text "null".
        /// </summary>
        public AdvancedSearchQueryBuilder<T> AddParameter<TProperty>(PropertyInfo propInfo, TProperty value, ComparisonType op)
        {
            _queryExpressions.Add(new QueryExpression(LogicalOperator.And, propInfo.Name, ConvertToStringValue<TProperty>(propInfo, value), op));
            return this;
        }

        /// <summary>
        /// Validate throws ArgumentException before anything is appended, so a rejected lambda
        /// leaves the entry list unchanged.
        /// </summary>
        public AdvancedSearchQueryBuilder<T> AddParameter<TProperty>(Expression<Func<T, TProperty>> propertyLambda, TProperty value, ComparisonType op)
        {
            var propInfo = Validate(propertyLambda);
            _queryExpressions.Add(new QueryExpression(LogicalOperator.And, propInfo.Name, ConvertToStringValue<TProperty>(propInfo, value), op));
            return this;
        }

        /// <summary>
        /// Unlike the PropertyInfo and lambda overloads, a null value here gives a rule whose Value
        /// is null rather than the text "null", because the type passed on is null.
        /// </summary>
        public AdvancedSearchQueryBuilder<T> AddParameter<TProperty>(string propName, TProperty value, ComparisonType op)
        {
            _queryExpressions.Add(new QueryExpression(LogicalOperator.And, propName, ConvertToStringValue<TProperty>(value?.GetType(), value), op));
            return this;
        }

        /// <summary>
        /// The path is propName + ".ExtendedProperty" + enum member name + "Value"; for example
        /// "Details" with ExtendedPropertyType.Number gives "Details.ExtendedPropertyNumberValue".
        /// </summary>
        public AdvancedSearchQueryBuilder<T> AddParameter<TProperty>(string propName, TProperty value, ComparisonType op, ExtendedPropertyType extPropType)
        {
            var propNameWithExtension = propName + "." + "ExtendedProperty" + extPropType + "Value";
            _queryExpressions.Add(new QueryExpression(LogicalOperator.And, propNameWithExtension, ConvertToStringValue<TProperty>(value?.GetType(), value), op));
            return this;
        }

        public AdvancedSearchQueryBuilder<T> AddParameter<TProperty>(string propName, TProperty value, ComparisonType op, ReferenceExtendedPropertyType extPropType)
        {
            // The enum name is split on "Value" into entity and field: ItemValueTagNumber gives
            // "Item" and "TagNumber", so the path becomes
            // propName.CollectionExtendedPropertyList.Item.TagNumber. Only the first two pieces
            // are used, and a name yielding fewer than two pieces makes the indexing throw.
            string[] splitExtPropType = extPropType.ToString().Split(new[] { "Value" }, StringSplitOptions.RemoveEmptyEntries);
            var propNameWithExtension = propName + "." + "CollectionExtendedPropertyList" + "." + splitExtPropType[0] + "." + splitExtPropType[1];
            _queryExpressions.Add(new QueryExpression(LogicalOperator.And, propNameWithExtension, ConvertToStringValue<TProperty>(value?.GetType(), value), op));
            return this;
        }

        /// <summary>
        /// The condition travels in Property as the text "And"; everything added until the matching
        /// CloseGroup lands inside this group.
        /// </summary>
        public AdvancedSearchQueryBuilder<T> OpenAndGroup()
        {
            _queryExpressions.Add(new QueryExpression(LogicalOperator.OpenGroup, "And"));
            return this;
        }

        /// <summary>
        /// Same as OpenAndGroup with "Or"; Build reads any Property other than "And" as Or.
        /// </summary>
        public AdvancedSearchQueryBuilder<T> OpenOrGroup()
        {
            _queryExpressions.Add(new QueryExpression(LogicalOperator.OpenGroup, "Or"));
            return this;
        }

        /// <summary>
        /// Ends the innermost open group. The root group opened by a factory needs no CloseGroup;
        /// one at the outermost level stops Build there, and later entries are not read.
        /// </summary>
        public AdvancedSearchQueryBuilder<T> CloseGroup()
        {
            _queryExpressions.Add(new QueryExpression(LogicalOperator.CloseGroup));
            return this;
        }

        /// <summary>
        /// Appends each rule to rules and recurses into each opened group, returning the index
        /// where it stopped, which is a CloseGroup's index or Count. Example: entries [Open And, A,
        /// Open Or, B, C, Close, D] built from index 1 give rules A, an Or group holding B and C,
        /// then D.
        /// </summary>
        protected int BuildFilterExpression(IList<CustomDetailedQueryDto> rules, int startPos = 0)
        {
            int i;
            for (i = startPos; i < _queryExpressions.Count; i++)
            {
                var queryExpr = _queryExpressions[i];

                switch (queryExpr.LogicalOperator)
                {
                    case LogicalOperator.And:
                        rules.Add(new CustomDetailedQueryDto
                        {
                            Property = queryExpr.Property,
                            Comparator = queryExpr.Comparator,
                            Value = queryExpr.Value
                        });
                        break;
                    case LogicalOperator.Or:
                        rules.Add(new CustomDetailedQueryDto
                        {
                            Property = queryExpr.Property,
                            Comparator = queryExpr.Comparator,
                            Value = queryExpr.Value
                        });
                        break;
                    // Any Property other than "And" becomes Or.
                    case LogicalOperator.OpenGroup:
                        var newGroup = new CustomDetailedQueryDto
                        {
                            LogicalCondition = queryExpr.Property == "And"
                                ? LogicalCondition.And
                                : LogicalCondition.Or,
                        };
                        // ++i starts the child just past the opening entry; the child returns the
                        // index of its CloseGroup, and the for loop's i++ then resumes after it,
                        // so the child's entries are not read a second time at this level.
                        i = BuildFilterExpression(newGroup.Rules, ++i);
                        rules.Add(newGroup);
                        break;
                    case LogicalOperator.CloseGroup:
                        // Returns without stepping past the CloseGroup; the caller's loop
                        // increment does that.
                        return i;
                    default:
                        break;
                }
            }
            // Reached when entries run out while groups are still open; those groups simply end
            // here, so an unmatched OpenGroup does not cause an error.
            return i;
        }

        /// <summary>
        /// A fresh DTO is made on each call and the entry list is only read, so Build can be called
        /// repeatedly and gives the same tree each time.
        /// </summary>
        public CustomDetailedQueryDto Build()
        {
            var resultExpression = new CustomDetailedQueryDto();
            // With only one entry there is nothing to place inside the root, so the DTO is
            // returned with no rules and its default condition.
            if (_queryExpressions.Count > 1)
            {
                // Index 0 is the root group's bracket from the factory, so its "And" or "Or" sets
                // the top-level condition; a rule at index 0 would use its own operator instead.
                resultExpression.LogicalCondition = _queryExpressions[0].LogicalOperator == LogicalOperator.OpenGroup 
                    ? _queryExpressions[0].Property == "And" 
                        ? LogicalCondition.And 
                        : LogicalCondition.Or
                    : _queryExpressions[0].LogicalOperator == LogicalOperator.And
                        ? LogicalCondition.And
                        : LogicalCondition.Or;

                // Starts at 1 because entry 0 was already consumed as the root condition above.
                var x = BuildFilterExpression(resultExpression.Rules, 1);
            }

            return resultExpression;
        }

        #region

        /// <summary>
        /// Null becomes the text "null" here. When TProperty is object the compile-time type says
        /// nothing useful, so the property's declared type chooses the format; otherwise TProperty
        /// does.
        /// </summary>
        private string ConvertToStringValue<TProperty>(PropertyInfo propInfo, TProperty p)
        {
            if (p == null)
            {
                return "null";
            }
            var type = typeof(TProperty);
            if (type == typeof(object))
            {
                // use the property's declared type instead of object
                type = propInfo.PropertyType;
            }
            return ConvertToStringValue(type, p);
        }

        /// <summary>
        /// Formats by the given type, not by p's runtime type. Every failure inside, including an
        /// unsupported type, surfaces as ArgumentException with a fixed message, and the original
        /// exception is not kept.
        /// </summary>
        private string ConvertToStringValue<TProperty>(Type type, TProperty p)
        {
            if (type == null || p == null)
            {
                return null;
            }

            try
            {
                //support the following types: bool, byte, char, decimal, 
                //double, enum, float, int, long, sbyte, short, uint, ulong, ushort, string
                if (type == typeof(bool)
                    || type == typeof(byte)
                    || type == typeof(char)
                    || type == typeof(decimal)
                    || type == typeof(double)
                    || type == typeof(float)
                    || type == typeof(int)
                    || type == typeof(long)
                    || type == typeof(sbyte)
                    || type == typeof(short)
                    || type == typeof(uint)
                    || type == typeof(ulong)
                    || type == typeof(ushort)
                    )
                {
                    // Invariant culture keeps '.' as the decimal separator, and ToLower turns True
                    // and False into true and false; for example 1.5m gives "1.5".
                    return Convert.ToString(p, CultureInfo.InvariantCulture).ToLower() ?? "";
                }

                //support guid, use '{0}' format
                if (type == typeof(Guid) || type == typeof(Guid?))
                {
                    // Produces Guid's default ToString form.
                    return string.Format("{0}", p);
                }

                //use 'o' format(ISO8601 format) for a DateTime or DateTimeOffset object
                if (type == typeof(DateTimeOffset) || type == typeof(DateTimeOffset?))
                {
                    DateTimeOffset date = (DateTimeOffset)(object)p;
                    // The "o" format of a UTC value is yyyy-MM-ddTHH:mm:ss.fffffffZ; Remove(19)
                    // keeps yyyy-MM-ddTHH:mm:ss and "Z" is appended again, so fractional seconds
                    // are dropped.
                    return date.UtcDateTime.ToString("o").Remove(19) + "Z";
                }

                if (type == typeof(DateTime) || type == typeof(DateTime?))
                {
                    DateTime date = (DateTime)(object)p;
                    // Applies the same 19-character trim and "Z" suffix to the value returned by
                    // InUtcTime.
                    return date.InUtcTime().ToString("o").Remove(19) + "Z";
                }

                // use p.ToString()
                // for enumeration, it is converted to its name
                if (type == typeof(string) ||
                    type.GetTypeInfo().BaseType == typeof(Enum) || type.GetTypeInfo().BaseType == typeof(ValueType))
                {
                    // Enums give their member name; other structs reaching this point use their
                    // invariant ToString without lowercasing.
                    return Convert.ToString(p, CultureInfo.InvariantCulture) ?? "";
                }

                // Reference types other than string end here, and the catch below replaces this
                // exception with ArgumentException.
                throw new NotImplementedException(type.FullName + " is not supported as a queriable property");
            }
            catch
            {
                throw new System.ArgumentException("Unable to convert to query value");
            }
        }

        /// <summary>
        /// Validates that the propertyExpression refers to a property that is 
        /// supported, and returns the property info.
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="propertyLambda"></param>
        /// <returns></returns>
        protected PropertyInfo Validate<TProperty>(Expression<Func<T, TProperty>> propertyLambda)
        {
            // Finds the property in the lambda body in one of several shapes, then checks that it
            // belongs to T, that its type matches TProperty and that the type is supported; each
            // failure throws ArgumentException.
            Type objType = typeof(T);
            // propertyType may be narrowed below for Convert bodies before the type-match check.
            Type propertyType = typeof(TProperty);

            MemberExpression member;
            var expr = propertyLambda.Body as MethodCallExpression;
            if (expr != null)
            {
                var method = expr.Method.Name;
                MemberExpression memberExpr;
                PropertyInfo propInfo;
                switch (method)
                {
                    // For x => x.Name.ToLower() the property is the call's target object, and all
                    // the usual checks still follow.
                    case "ToLower":
                        member = expr.Object as MemberExpression;
                        break;
                    // For x => x.Tags.Any(), Any is an extension method, so the property is its
                    // first argument; it is returned at once and skips the T, type-match and
                    // supported-type checks.
                    case "Any":
                        memberExpr = expr.Arguments[0] as MemberExpression;
                        propInfo = memberExpr.Member as PropertyInfo;
                        return propInfo;
                    default:
                        throw new ArgumentException($"Expression '{propertyLambda}' refers to a method that is not supported.");
                }
            }
            else if (propertyLambda.Body.NodeType == ExpressionType.Convert)
            {
                // property is not string or object so get as Convert Expression
                member = ((UnaryExpression)propertyLambda.Body).Operand as MemberExpression;
                // A Convert body comes from boxing to object or lifting to a nullable type; only
                // the generic argument of TProperty is used here, and for object TProperty is kept
                // so the type check below then accepts it.
                propertyType = propertyType.GetGenericArguments().FirstOrDefault() ?? propertyType;
            }
            else
            {
                // This is the plain x => x.Prop body.
                member = propertyLambda.Body as MemberExpression;
                if (member == null)
                {
                    // The body may be a binary expression whose left side is the property
                    var unaryExpression = propertyLambda.Body as BinaryExpression;
                    if (unaryExpression != null)
                    {
                        // For a body such as x => x.Count > 0 the left operand is taken as the
                        // property.
                        member = unaryExpression.Left as MemberExpression;
                    }
                    // Finally throw if no where property found.
                    if (member == null)
                    {
                        throw new ArgumentException($"Expression '{propertyLambda}' refers to a method, not a property.");
                    }
                }
            }


            // A field access also reaches this point as a MemberExpression and is rejected here.
            PropertyInfo propertyInfo = member.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException($"Expression '{propertyLambda}' refers to a field, not a property.");
            }

            Type type = objType;
            // Walks from T up its base types until one lists this PropertyInfo, so inherited
            // properties are accepted; reaching a null base type means the property is not on T.
            while (!type.GetRuntimeProperties().Contains(propertyInfo))
            {
                type = type.GetTypeInfo().BaseType;
                if (type == null)
                {
                    throw new ArgumentException($"Expresion '{propertyLambda}' refers to a property that is not from type {objType}.");
                }
            }

            Type t = propertyInfo.PropertyType;
            // The declared type must equal TProperty, or the narrowed type for Convert bodies;
            // object is exempt, so lambdas boxed to object pass.
            if (t != propertyType)
            {
                if (propertyType != typeof(object))
                {
                    throw new ArgumentException("Types must match");
                }
            }

            // Supported types are string, Guid, Guid?, DateTimeOffset, enums and any struct
            // deriving directly from ValueType, which covers primitives, DateTime and Nullable<T>;
            // other reference types throw.
            if (t == typeof(string) ||
                t == typeof(Guid) || t == typeof(Guid?) ||
                t == typeof(DateTimeOffset) ||
                t.GetTypeInfo().BaseType == typeof(Enum) || t.GetTypeInfo().BaseType == typeof(ValueType))
            {
                return propertyInfo;
            }

            throw new ArgumentException(t.FullName + " is not supported");
        }

        #endregion
    }

    /// <summary>
    /// Maps template data types, given as an enum or by name, to the ExtendedPropertyType or
    /// ReferenceExtendedPropertyType that the builder's extended AddParameter overloads turn into
    /// property paths. Unmapped input throws NotImplementedException instead of returning a
    /// default.
    /// </summary>
    public static class AdvancedSearchQueryBuilderExtensions
    {
        /// <summary>
        /// Gets the query property type for a given template type
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        public static ExtendedPropertyType GetPropertyType(this TemplateDataTypes? templateType)
        {
            // Null has no mapping and throws.
            if (templateType != null)
                return templateType.Value.GetPropertyType();
            else
                throw new NotImplementedException("GetPropertyType - template type not mapped: " + "null");
        }

        /// <summary>
        /// Gets the query property type for a given template type
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        public static ExtendedPropertyType GetPropertyType(this TemplateDataTypes templateType)
        {
            // Names map one to one except SelectList, which maps to Option; reference types such
            // as Item or Place throw.
            switch (templateType)
            {
                case TemplateDataTypes.String:
                    return ExtendedPropertyType.String;
                case TemplateDataTypes.Date:
                    return ExtendedPropertyType.Date;
                case TemplateDataTypes.DateTime:
                    return ExtendedPropertyType.DateTime;
                case TemplateDataTypes.Number:
                    return ExtendedPropertyType.Number;
                case TemplateDataTypes.Decimal:
                    return ExtendedPropertyType.Decimal;
                case TemplateDataTypes.Bool:
                    return ExtendedPropertyType.Bool;
                case TemplateDataTypes.SelectList:
                    return ExtendedPropertyType.Option;
                case TemplateDataTypes.BatchNumber:
                    return ExtendedPropertyType.BatchNumber;
                case TemplateDataTypes.ProductionDate:
                    return ExtendedPropertyType.ProductionDate;
                case TemplateDataTypes.PackagingDate:
                    return ExtendedPropertyType.PackagingDate;
                case TemplateDataTypes.SellByDate:
                    return ExtendedPropertyType.SellByDate;
                case TemplateDataTypes.ExpirationDate:
                    return ExtendedPropertyType.ExpirationDate;
                case TemplateDataTypes.SerialNumber:
                    return ExtendedPropertyType.SerialNumber;
                case TemplateDataTypes.LotNumber:
                    return ExtendedPropertyType.LotNumber;
                default:
                    throw new NotImplementedException("GetPropertyType - template type not mapped: " + templateType.ToString());

            }
        }
        /// <summary>
        /// Gets the query property type for a given template type
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        public static ExtendedPropertyType GetPropertyType(this string templateType)
        {
            // This is a case-sensitive match on the same names as the enum overload; null or any
            // other text, including "Place", falls through to the throw.
            switch (templateType)
            {
                case "String":
                    return ExtendedPropertyType.String;
                case "Date":
                    return ExtendedPropertyType.Date;
                case "DateTime":
                    return ExtendedPropertyType.DateTime;
                case "Number":
                    return ExtendedPropertyType.Number;
                case "Decimal":
                    return ExtendedPropertyType.Decimal;
                case "Bool":
                    return ExtendedPropertyType.Bool;
                case "SelectList":
                    return ExtendedPropertyType.Option;
                case "BatchNumber":
                    return ExtendedPropertyType.BatchNumber;
                case "ProductionDate":
                    return ExtendedPropertyType.ProductionDate;
                case "PackagingDate":
                    return ExtendedPropertyType.PackagingDate;
                case "SellByDate":
                    return ExtendedPropertyType.SellByDate;
                case "ExpirationDate":
                    return ExtendedPropertyType.ExpirationDate;
                case "SerialNumber":
                    return ExtendedPropertyType.SerialNumber;
                case "LotNumber":
                    return ExtendedPropertyType.LotNumber;

                case "Place":
                default:
                    throw new NotImplementedException("GetPropertyType - template type not mapped " + templateType);
            }
        }

        /// <summary>
        /// Gets the reference property type for a given template type
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        public static ReferenceExtendedPropertyType GetRefPropertyType(this TemplateDataTypes? templateType, string mappedPropertyName)
        {
            // Null has no mapping and throws.
            if (templateType != null)
                return templateType.Value.GetRefPropertyType(mappedPropertyName);
            else
                throw new NotImplementedException("GetRefPropertyType - template type not mapped: " + "null");
        }

        /// <summary>
        /// Gets the reference property type for a given template type
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        public static ReferenceExtendedPropertyType GetRefPropertyType(this TemplateDataTypes templateType, string mappedPropertyName)
        {
            // Only reference types have a mapping, and mappedPropertyName chooses the member;
            // every scalar type throws.
            switch (templateType)
            {
                // these are not applicable for Item, Person, etc
                case TemplateDataTypes.String:
                case TemplateDataTypes.Date:
                case TemplateDataTypes.DateTime:
                case TemplateDataTypes.Number:
                case TemplateDataTypes.Decimal:
                case TemplateDataTypes.Bool:
                case TemplateDataTypes.SelectList:
                case TemplateDataTypes.BatchNumber:
                case TemplateDataTypes.ProductionDate:
                case TemplateDataTypes.PackagingDate:
                case TemplateDataTypes.SellByDate:
                case TemplateDataTypes.ExpirationDate:
                case TemplateDataTypes.SerialNumber:
                case TemplateDataTypes.LotNumber:
                    throw new NotImplementedException("GetRefPropertyType - template type not mapped: " + templateType.ToString());

                case TemplateDataTypes.Item:
                    // The returned members follow the Entity + "Value" + Field naming that
                    // AddParameter splits on "Value" to build the path.
                    switch (mappedPropertyName)
                    {
                        case "Name":
                            return ReferenceExtendedPropertyType.ItemValueName;
                        case "TagNumber":
                            return ReferenceExtendedPropertyType.ItemValueTagNumber;
                        default:
                            throw new NotImplementedException("GetRefPropertyType - Item property name not mapped: " + mappedPropertyName.ToString());
                    }

                case TemplateDataTypes.Person:
                    switch (mappedPropertyName)
                    {
                        case "Name":
                            // For Person, Name maps to GivenName, so the resulting path ends in
                            // Person.GivenName.
                            return ReferenceExtendedPropertyType.PersonValueGivenName;
                        case "TagNumber":
                            return ReferenceExtendedPropertyType.PersonValueTagNumber;
                        default:
                            throw new NotImplementedException("GetRefPropertyType - Person property name not mapped: " + mappedPropertyName.ToString());
                    }
                case TemplateDataTypes.Place:
                    switch (mappedPropertyName)
                    {
                        case "Name":
                            return ReferenceExtendedPropertyType.PlaceValueName;
                        case "TagNumber":
                            return ReferenceExtendedPropertyType.PlaceValueTagNumber;
                        default:
                            throw new NotImplementedException("GetRefPropertyType - Place property name not mapped: " + mappedPropertyName.ToString());
                    }

                case TemplateDataTypes.Collection:
                    // Collection supports only Name; any other property name throws.
                    if (mappedPropertyName == "Name")
                        return ReferenceExtendedPropertyType.CollectionValueName;
                    else
                        throw new NotImplementedException("GetRefPropertyType - Place property name not mapped: " + mappedPropertyName.ToString());


                default:
                    throw new NotImplementedException("GetRefPropertyType - template type not mapped: " + templateType.ToString());
            }
        }

    }
}
