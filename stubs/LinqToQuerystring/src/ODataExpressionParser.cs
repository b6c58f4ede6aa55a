// Stand-in for the LinqToQuerystring package (not served): turns OData $filter and $orderby text
// into LINQ expressions over T, so that a LINQ provider (EF Core here) can translate them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace LinqToQuerystring
{
    /// <summary>
    /// Reads $filter (eq, ne, gt, ge, lt, le, and, or, not, in (...), parentheses, property paths
    /// a/b, any/all lambdas, contains, substringof, startswith, endswith, tolower, toupper, trim,
    /// length, indexof, substring, concat, year, month, day, hour, minute, second) and $orderby
    /// (comma-separated keys, each asc or desc). Literals: 'text', numbers, true, false, null,
    /// bare or guid'...' Guids, bare or datetime'...'/datetimeoffset'...' dates, and Type'Name'
    /// enum names; a literal takes the type of what it is compared with, and enums may be given
    /// by name or number. Property names match exactly first, then ignoring case. Values become
    /// query parameters, not SQL text.
    /// </summary>
    internal static class ODataExpressionParser
    {
        private static readonly Regex _tokenRegex = new Regex(
            @"\G\s*(?:(?<guid>[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12})(?![\w-])" +
            @"|(?<date>\d{4}-\d{2}-\d{2}(?:T\d{2}:\d{2}(?::\d{2}(?:\.\d+)?)?(?:Z|[+-]\d{2}:\d{2})?)?)(?![\w:])" +
            @"|(?<num>-?\d+(?:\.\d+)?(?:[eE][+-]?\d+)?)(?<suffix>[mMdDfFlL]?)(?![\w])" +
            @"|'(?<str>(?:[^']|'')*)'" +
            @"|(?<typed>[A-Za-z_][\w.]*)'(?<tstr>(?:[^']|'')*)'" +
            @"|(?<id>[A-Za-z_$][\w]*(?:/[A-Za-z_$][\w]*)*)" +
            @"|(?<punct>[(),:]))",
            RegexOptions.Compiled);

        private static readonly string[] _tokenKinds = { "guid", "date", "num", "str", "typed", "id", "punct" };

        /// <summary>
        /// The predicate that $filter describes.
        /// </summary>
        public static Expression<Func<T, bool>> ParseFilter<T>(string filter)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            var parser = new Parser(Tokenize(filter), parameter);
            var body = parser.ParseOr();
            parser.ExpectEnd();
            return Expression.Lambda<Func<T, bool>>(Parameterise(Parser.ToBool(body)), parameter);
        }

        /// <summary>
        /// Orders the query by the $orderby keys, the first with OrderBy and the rest with ThenBy.
        /// </summary>
        public static IQueryable<T> ApplyOrderBy<T>(IQueryable<T> query, string orderBy)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            var parser = new Parser(Tokenize(orderBy), parameter);
            var first = true;
            do
            {
                var key = Parameterise(parser.ParseOr());
                var descending = parser.TakeWord("desc");
                if (!descending)
                {
                    parser.TakeWord("asc");
                }

                var method = (first ? "OrderBy" : "ThenBy") + (descending ? "Descending" : "");
                var call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), key.Type }, query.Expression,
                    Expression.Quote(Expression.Lambda(key, parameter)));
                query = query.Provider.CreateQuery<T>(call);
                first = false;
            }
            while (parser.TakePunct(","));

            parser.ExpectEnd();
            return query;
        }

        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            var position = 0;
            while (true)
            {
                var match = _tokenRegex.Match(text, position);
                if (!match.Success || match.Length == 0)
                {
                    if (text.Substring(position).Trim().Length > 0)
                    {
                        throw new FormatException($"Cannot read the query at '{text.Substring(position).Trim()}'.");
                    }

                    tokens.Add(new Token("end", ""));
                    return tokens;
                }

                var kind = _tokenKinds.First(k => match.Groups[k].Success);
                tokens.Add(kind == "typed"
                    ? new Token(kind, match.Groups["tstr"].Value.Replace("''", "'"), match.Groups["typed"].Value)
                    : kind == "num"
                        ? new Token(kind, match.Groups["num"].Value, match.Groups["suffix"].Value)
                        : new Token(kind, kind == "str" ? match.Groups["str"].Value.Replace("''", "'") : match.Groups[kind].Value));
                position = match.Index + match.Length;
            }
        }

        /// <summary>
        /// Puts each literal value behind a member of a holder object, which LINQ providers read
        /// as a query parameter.
        /// </summary>
        private static Expression Parameterise(Expression expression) => new ParameterisingVisitor().Visit(expression);

        private sealed class Token
        {
            public Token(string kind, string text, string extra = "")
            {
                Kind = kind;
                Text = text;
                Extra = extra;
            }

            public string Kind { get; }
            public string Text { get; }
            public string Extra { get; }
        }

        private sealed class ValueHolder<TValue>
        {
            public ValueHolder(TValue value)
            {
                Value = value;
            }

            public TValue Value { get; }
        }

        private sealed class ParameterisingVisitor : ExpressionVisitor
        {
            protected override Expression VisitConstant(ConstantExpression node)
            {
                var type = Nullable.GetUnderlyingType(node.Type) ?? node.Type;
                if (node.Value == null || !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                                            || type == typeof(Guid) || type == typeof(DateTime) || type == typeof(DateTimeOffset)))
                {
                    return node;
                }

                var holder = Activator.CreateInstance(typeof(ValueHolder<>).MakeGenericType(node.Type), node.Value);
                return Expression.Property(Expression.Constant(holder), "Value");
            }
        }

        private sealed class Parser
        {
            private static readonly string[] _comparisons = { "eq", "ne", "gt", "ge", "lt", "le" };
            private readonly List<Token> _tokens;
            private readonly ParameterExpression _root;
            private readonly Dictionary<string, ParameterExpression> _lambdaVariables = new Dictionary<string, ParameterExpression>();
            private readonly Dictionary<Expression, string> _literalText = new Dictionary<Expression, string>();
            private int _index;

            public Parser(List<Token> tokens, ParameterExpression root)
            {
                _tokens = tokens;
                _root = root;
            }

            private Token Current => _tokens[_index];

            public static Expression ToBool(Expression expression)
            {
                if (expression.Type == typeof(bool))
                {
                    return expression;
                }

                if (expression.Type == typeof(bool?))
                {
                    return Expression.Equal(expression, Expression.Constant(true, typeof(bool?)));
                }

                throw new FormatException($"'{expression}' is not a condition.");
            }

            public void ExpectEnd()
            {
                if (Current.Kind != "end")
                {
                    throw new FormatException($"Unexpected '{Current.Text}' in the query.");
                }
            }

            public bool TakeWord(string word)
            {
                if (Current.Kind == "id" && string.Equals(Current.Text, word, StringComparison.OrdinalIgnoreCase))
                {
                    _index++;
                    return true;
                }

                return false;
            }

            public bool TakePunct(string punct)
            {
                if (Current.Kind == "punct" && Current.Text == punct)
                {
                    _index++;
                    return true;
                }

                return false;
            }

            public Expression ParseOr()
            {
                var left = ParseAnd();
                while (TakeWord("or"))
                {
                    left = Expression.OrElse(ToBool(left), ToBool(ParseAnd()));
                }

                return left;
            }

            private void Expect(string punct)
            {
                if (!TakePunct(punct))
                {
                    throw new FormatException($"Expected '{punct}' but found '{Current.Text}'.");
                }
            }

            private Expression ParseAnd()
            {
                var left = ParseUnary();
                while (TakeWord("and"))
                {
                    left = Expression.AndAlso(ToBool(left), ToBool(ParseUnary()));
                }

                return left;
            }

            private Expression ParseUnary()
            {
                if (TakeWord("not"))
                {
                    return Expression.Not(ToBool(ParseUnary()));
                }

                var left = ParsePrimary();
                var op = _comparisons.FirstOrDefault(TakeWord);
                if (op != null)
                {
                    return Compare(op, left, ParsePrimary());
                }

                if (TakeWord("in"))
                {
                    Expect("(");
                    var values = new List<Expression>();
                    do
                    {
                        values.Add(ParsePrimary());
                    }
                    while (TakePunct(","));

                    Expect(")");
                    var array = Array.CreateInstance(left.Type, values.Count);
                    for (var i = 0; i < values.Count; i++)
                    {
                        array.SetValue(ConvertValue(values[i], left.Type), i);
                    }

                    return Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { left.Type },
                        Expression.Constant(array), left);
                }

                return left;
            }

            private Expression ParsePrimary()
            {
                var token = Current;
                _index++;
                switch (token.Kind)
                {
                    case "punct" when token.Text == "(":
                        var inner = ParseOr();
                        Expect(")");
                        return inner;
                    case "str":
                        return Literal(token.Text, token.Text);
                    case "guid":
                        return Literal(Guid.Parse(token.Text), token.Text);
                    case "date":
                        return Literal(ParseDateTimeOffset(token.Text), token.Text);
                    case "num":
                        return Literal(ParseNumber(token.Text, token.Extra), token.Text);
                    case "typed":
                        return Typed(token.Extra, token.Text);
                    case "id":
                        return Identifier(token.Text);
                }

                throw new FormatException($"Unexpected '{token.Text}' in the query.");
            }

            private Expression Literal(object value, string text)
            {
                var constant = Expression.Constant(value);
                _literalText[constant] = text;
                return constant;
            }

            private Expression Typed(string prefix, string text)
            {
                switch (prefix.ToLowerInvariant())
                {
                    case "guid":
                        return Literal(Guid.Parse(text), text);
                    case "datetime":
                        return Literal(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind), text);
                    case "datetimeoffset":
                        return Literal(ParseDateTimeOffset(text), text);
                    default:
                        // Namespace.Enum'Name': the name is matched when the enum type is known.
                        return Literal(text, text);
                }
            }

            private Expression Identifier(string text)
            {
                switch (text.ToLowerInvariant())
                {
                    case "true":
                        return Literal(true, text);
                    case "false":
                        return Literal(false, text);
                    case "null":
                        return Expression.Constant(null);
                }

                if (!TakePunct("("))
                {
                    return Path(text);
                }

                var slash = text.LastIndexOf('/');
                var last = text.Substring(slash + 1).ToLowerInvariant();
                if (slash > 0 && (last == "any" || last == "all"))
                {
                    return Lambda(Path(text.Substring(0, slash)), last);
                }

                var args = new List<Expression>();
                if (!TakePunct(")"))
                {
                    do
                    {
                        args.Add(ParseOr());
                    }
                    while (TakePunct(","));

                    Expect(")");
                }

                return Function(text.ToLowerInvariant(), args);
            }

            private Expression Lambda(Expression collection, string kind)
            {
                var elementType = ElementType(collection.Type)
                                  ?? throw new FormatException($"'{collection}' is not a collection.");
                if (TakePunct(")"))
                {
                    return Expression.Call(typeof(Enumerable), nameof(Enumerable.Any), new[] { elementType }, collection);
                }

                var name = Current.Text;
                _index++;
                Expect(":");
                var variable = Expression.Parameter(elementType, name);
                _lambdaVariables[name] = variable;
                var body = ToBool(ParseOr());
                _lambdaVariables.Remove(name);
                Expect(")");
                return Expression.Call(typeof(Enumerable), kind == "any" ? nameof(Enumerable.Any) : nameof(Enumerable.All),
                    new[] { elementType }, collection, Expression.Lambda(body, variable));
            }

            private static Type ElementType(Type type)
            {
                if (type == typeof(string))
                {
                    return null;
                }

                return type.IsArray
                    ? type.GetElementType()
                    : new[] { type }.Concat(type.GetInterfaces())
                        .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                        ?.GetGenericArguments()[0];
            }

            private Expression Path(string path)
            {
                var segments = path.Split('/');
                Expression current = _root;
                var start = 0;
                if (_lambdaVariables.TryGetValue(segments[0], out var variable))
                {
                    current = variable;
                    start = 1;
                }
                else if (segments[0] == "$it")
                {
                    start = 1;
                }

                for (var i = start; i < segments.Length; i++)
                {
                    var member = FindMember(current.Type, segments[i])
                                 ?? throw new FormatException($"'{current.Type.Name}' has no property '{segments[i]}'.");
                    current = Expression.MakeMemberAccess(current, member);
                }

                return current;
            }

            private static MemberInfo FindMember(Type type, string name)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
                var members = type.GetProperties(flags).Cast<MemberInfo>().Concat(type.GetFields(flags))
                    .Concat(type.IsInterface ? type.GetInterfaces().SelectMany(i => i.GetProperties(flags)) : Enumerable.Empty<MemberInfo>())
                    .ToList();
                return members.FirstOrDefault(m => m.Name == name)
                       ?? members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
            }

            private Expression Function(string name, List<Expression> args)
            {
                switch (name)
                {
                    case "contains" when args.Count == 2:
                        return StringTest(args[0], nameof(string.Contains), args[1]);
                    case "substringof" when args.Count == 2:
                        return StringTest(args[1], nameof(string.Contains), args[0]);
                    case "startswith" when args.Count == 2:
                        return StringTest(args[0], nameof(string.StartsWith), args[1]);
                    case "endswith" when args.Count == 2:
                        return StringTest(args[0], nameof(string.EndsWith), args[1]);
                    case "tolower" when args.Count == 1:
                        return Expression.Call(Text(args[0]), typeof(string).GetMethod(nameof(string.ToLower), Type.EmptyTypes));
                    case "toupper" when args.Count == 1:
                        return Expression.Call(Text(args[0]), typeof(string).GetMethod(nameof(string.ToUpper), Type.EmptyTypes));
                    case "trim" when args.Count == 1:
                        return Expression.Call(Text(args[0]), typeof(string).GetMethod(nameof(string.Trim), Type.EmptyTypes));
                    case "length" when args.Count == 1:
                        return Expression.Property(Text(args[0]), nameof(string.Length));
                    case "indexof" when args.Count == 2:
                        return Expression.Call(Text(args[0]), typeof(string).GetMethod(nameof(string.IndexOf), new[] { typeof(string) }), Text(args[1]));
                    case "substring" when args.Count == 2 || args.Count == 3:
                        var ints = args.Skip(1).Select(a => ConvertTo(a, typeof(int))).ToArray();
                        return Expression.Call(Text(args[0]),
                            typeof(string).GetMethod(nameof(string.Substring), ints.Select(_ => typeof(int)).ToArray()), ints);
                    case "concat" when args.Count >= 2:
                        var concat = typeof(string).GetMethod(nameof(string.Concat), new[] { typeof(string), typeof(string) });
                        return args.Skip(1).Aggregate(Text(args[0]), (text, next) => Expression.Call(concat, text, Text(next)));
                    case "year" when args.Count == 1:
                    case "month" when args.Count == 1:
                    case "day" when args.Count == 1:
                    case "hour" when args.Count == 1:
                    case "minute" when args.Count == 1:
                    case "second" when args.Count == 1:
                        var date = Nullable.GetUnderlyingType(args[0].Type) != null ? Expression.Property(args[0], "Value") : args[0];
                        return Expression.Property(date, CultureInfo.InvariantCulture.TextInfo.ToTitleCase(name));
                }

                throw new FormatException($"Unknown function {name} with {args.Count} argument(s).");
            }

            /// <summary>
            /// A null text never matches, as in the database.
            /// </summary>
            private Expression StringTest(Expression text, string method, Expression part)
            {
                var call = Expression.Call(Text(text), typeof(string).GetMethod(method, new[] { typeof(string) }), Text(part));
                return text is ConstantExpression
                    ? (Expression)call
                    : Expression.AndAlso(Expression.NotEqual(text, Expression.Constant(null, typeof(string))), call);
            }

            private Expression Text(Expression expression) => ConvertTo(expression, typeof(string));

            private Expression ConvertTo(Expression expression, Type type)
            {
                if (expression.Type == type)
                {
                    return expression;
                }

                if (expression is ConstantExpression)
                {
                    return Expression.Constant(ConvertValue(expression, type), type);
                }

                throw new FormatException($"'{expression}' is not a {type.Name}.");
            }

            private Expression Compare(string op, Expression left, Expression right)
            {
                Coerce(ref left, ref right);
                switch (op)
                {
                    case "eq":
                        return Expression.Equal(left, right);
                    case "ne":
                        return Expression.NotEqual(left, right);
                }

                var type = Nullable.GetUnderlyingType(left.Type) ?? left.Type;
                if (type == typeof(string))
                {
                    left = Expression.Call(typeof(string).GetMethod(nameof(string.Compare), new[] { typeof(string), typeof(string) }), left, right);
                    right = Expression.Constant(0);
                }
                else if (type.IsEnum)
                {
                    var underlying = Enum.GetUnderlyingType(type);
                    var target = left.Type == type ? underlying : typeof(Nullable<>).MakeGenericType(underlying);
                    left = Expression.Convert(left, target);
                    right = Expression.Convert(right, target);
                }

                switch (op)
                {
                    case "gt":
                        return Expression.GreaterThan(left, right);
                    case "ge":
                        return Expression.GreaterThanOrEqual(left, right);
                    case "lt":
                        return Expression.LessThan(left, right);
                    default:
                        return Expression.LessThanOrEqual(left, right);
                }
            }

            /// <summary>
            /// Brings both sides to one type: a literal takes the other side's type, null the
            /// nullable form of it, and two values of different types the wider of the two.
            /// </summary>
            private void Coerce(ref Expression left, ref Expression right)
            {
                if (left.Type == right.Type)
                {
                    return;
                }

                if (IsNull(left) || IsNull(right))
                {
                    var other = IsNull(left) ? right : left;
                    var type = NullableOf(other.Type);
                    other = other.Type == type ? other : Expression.Convert(other, type);
                    left = IsNull(left) ? Expression.Constant(null, type) : other;
                    right = IsNull(right) ? Expression.Constant(null, type) : other;
                    return;
                }

                if (left is ConstantExpression)
                {
                    left = Expression.Constant(ConvertValue(left, right.Type), right.Type);
                    return;
                }

                if (right is ConstantExpression)
                {
                    right = Expression.Constant(ConvertValue(right, left.Type), left.Type);
                    return;
                }

                var leftType = Nullable.GetUnderlyingType(left.Type) ?? left.Type;
                var rightType = Nullable.GetUnderlyingType(right.Type) ?? right.Type;
                var common = leftType == rightType ? leftType : Wider(leftType, rightType)
                             ?? throw new FormatException($"Cannot compare {left.Type.Name} with {right.Type.Name}.");
                if (left.Type != leftType || right.Type != rightType)
                {
                    common = NullableOf(common);
                }

                left = left.Type == common ? left : Expression.Convert(left, common);
                right = right.Type == common ? right : Expression.Convert(right, common);
            }

            private static bool IsNull(Expression expression) => expression is ConstantExpression constant && constant.Value == null;

            private static Type NullableOf(Type type) =>
                type.IsValueType && Nullable.GetUnderlyingType(type) == null ? typeof(Nullable<>).MakeGenericType(type) : type;

            private static Type Wider(Type a, Type b)
            {
                var order = new[] { typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) };
                var ia = Array.IndexOf(order, a);
                var ib = Array.IndexOf(order, b);
                return ia < 0 || ib < 0 ? null : order[Math.Max(ia, ib)];
            }

            /// <summary>
            /// The literal's value as the given type; enums from a name or a number.
            /// </summary>
            private object ConvertValue(Expression literal, Type type)
            {
                var value = ((ConstantExpression)literal).Value;
                var target = Nullable.GetUnderlyingType(type) ?? type;
                if (value == null || value.GetType() == target)
                {
                    return value;
                }

                _literalText.TryGetValue(literal, out var text);
                try
                {
                    if (target == typeof(string))
                    {
                        return text ?? Convert.ToString(value, CultureInfo.InvariantCulture);
                    }

                    if (target.IsEnum)
                    {
                        return value is string name
                            ? Enum.Parse(target, name.Substring(name.LastIndexOf('.') + 1), true)
                            : Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
                    }

                    if (target == typeof(Guid))
                    {
                        return Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
                    }

                    if (target == typeof(DateTime))
                    {
                        return value is DateTimeOffset offset
                            ? offset.UtcDateTime
                            : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    }

                    if (target == typeof(DateTimeOffset))
                    {
                        return value is DateTime dateTime ? new DateTimeOffset(dateTime) : ParseDateTimeOffset(Convert.ToString(value, CultureInfo.InvariantCulture));
                    }

                    return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is ArgumentException || ex is OverflowException)
                {
                    throw new FormatException($"'{text ?? value}' is not a {target.Name}.", ex);
                }
            }

            private static DateTimeOffset ParseDateTimeOffset(string text) =>
                DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

            private static object ParseNumber(string text, string suffix)
            {
                switch (suffix.ToLowerInvariant())
                {
                    case "m":
                        return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case "d":
                        return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case "f":
                        return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case "l":
                        return long.Parse(text, CultureInfo.InvariantCulture);
                }

                if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var small))
                {
                    return small;
                }

                if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var large))
                {
                    return large;
                }

                return text.IndexOfAny(new[] { 'e', 'E' }) >= 0
                    ? (object)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture)
                    : decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
    }
}
