// Stand-in for the Torrimex server (not here): OData $filter/$orderby/$top/$skip over the
// in-memory JSON entities, answering the PageResult shape {Items, Count, NextPageLink}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace TorrimexServer
{
    /// <summary>
    /// Parses OData query options and applies them to JSON objects. $filter supports eq, ne, gt,
    /// ge, lt, le, and, or, not, in (...), parentheses, property paths (a/b), any/all lambdas,
    /// the functions contains, startswith, endswith, substringof, tolower, toupper, trim, concat,
    /// length, indexof, substring, year, month, day, and literals: 'string', numbers, true/false,
    /// null, bare or guid'...' Guids, bare or datetime'...'/datetimeoffset'...' dates, and
    /// Namespace.Enum'Name' (compared by name).
    /// </summary>
    public static class ODataQuery
    {
        private static readonly Regex _tokenRegex = new Regex(
            @"\G\s*(?:(?<guid>[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12})(?![\w-])" +
            @"|(?<date>\d{4}-\d{2}-\d{2}(?:T\d{2}:\d{2}(?::\d{2}(?:\.\d+)?)?(?:Z|[+-]\d{2}:\d{2})?)?)(?![\w:])" +
            @"|(?<num>-?\d+(?:\.\d+)?(?:[eE][+-]?\d+)?)[mMdDfFlL]?(?![\w])" +
            @"|'(?<str>(?:[^']|'')*)'" +
            @"|(?<typed>[A-Za-z_][\w.]*)'(?<tstr>(?:[^']|'')*)'" +
            @"|(?<id>[A-Za-z_$][\w]*(?:/[A-Za-z_$][\w]*)*)" +
            @"|(?<punct>[(),:]))");

        /// <summary>
        /// Applies $filter, $orderby, $skip and $top; the count is taken after the filter and
        /// before paging. Throws FormatException on a query it cannot read.
        /// </summary>
        public static (List<JsonObject> Page, long Count, int? NextSkip) Apply(IEnumerable<JsonObject> source,
            Func<string, string> option)
        {
            IEnumerable<JsonObject> items = source;
            var filter = option("$filter");
            if (!string.IsNullOrWhiteSpace(filter))
            {
                var predicate = ParseFilter(filter);
                items = items.Where(predicate).ToList();
            }

            var orderBy = option("$orderby");
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                items = OrderBy(items, orderBy);
            }

            var list = items.ToList();
            var skip = ParseCount(option("$skip"), "$skip") ?? 0;
            var top = ParseCount(option("$top"), "$top");
            var page = list.Skip(skip).Take(top ?? int.MaxValue).ToList();
            int? nextSkip = top.HasValue && skip + top.Value < list.Count ? skip + top.Value : (int?)null;
            return (page, list.Count, nextSkip);
        }

        /// <summary>
        /// Builds a predicate from a $filter expression.
        /// </summary>
        public static Func<JsonObject, bool> ParseFilter(string filter)
        {
            var parser = new Parser(Tokenize(filter));
            var expression = parser.ParseExpression();
            parser.ExpectEnd();
            return entity => IsTrue(expression(new Scope(entity)));
        }

        /// <summary>
        /// Orders by a comma separated list of "expression [asc|desc]".
        /// </summary>
        public static IEnumerable<JsonObject> OrderBy(IEnumerable<JsonObject> items, string orderBy)
        {
            IOrderedEnumerable<JsonObject> ordered = null;
            foreach (var part in SplitTopLevel(orderBy))
            {
                var text = part.Trim();
                var descending = text.EndsWith(" desc", StringComparison.OrdinalIgnoreCase);
                if (descending || text.EndsWith(" asc", StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Substring(0, text.LastIndexOf(' ')).Trim();
                }

                var parser = new Parser(Tokenize(text));
                var key = parser.ParseExpression();
                parser.ExpectEnd();
                Func<JsonObject, object> selector = e => key(new Scope(e));
                var comparer = Comparer<object>.Create((a, b) => Compare(a, b) ?? (a == null ? -1 : b == null ? 1 : 0));
                ordered = ordered == null
                    ? (descending ? items.OrderByDescending(selector, comparer) : items.OrderBy(selector, comparer))
                    : (descending ? ordered.ThenByDescending(selector, comparer) : ordered.ThenBy(selector, comparer));
            }

            return ordered ?? items;
        }

        /// <summary>
        /// Compares two values: Guids, dates, numbers and bools when either side is one and the
        /// other converts, otherwise ordinal strings. Null means they cannot be ordered.
        /// </summary>
        public static int? Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null ? 0 : (int?)null;
            }

            if ((a is Guid || b is Guid || (a is string && b is string)) && TryGuid(a, out var ga) && TryGuid(b, out var gb))
            {
                return ga.CompareTo(gb);
            }

            if ((a is DateTimeOffset || b is DateTimeOffset) && TryDate(a, out var da) && TryDate(b, out var db))
            {
                return da.CompareTo(db);
            }

            if ((a is decimal || b is decimal) && TryNumber(a, out var na) && TryNumber(b, out var nb))
            {
                return na.CompareTo(nb);
            }

            if ((a is bool || b is bool) && bool.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), out var ba)
                && bool.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), out var bb))
            {
                return ba.CompareTo(bb);
            }

            if (a is string || b is string)
            {
                return string.CompareOrdinal(ToText(a), ToText(b));
            }

            return null;
        }

        /// <summary>
        /// Turns a JSON node into a plain value: string, decimal, bool, null, or the node itself
        /// for objects and arrays.
        /// </summary>
        public static object ToValue(JsonNode node)
        {
            if (node is JsonValue value)
            {
                if (value.TryGetValue(out bool b)) return b;
                if (value.TryGetValue(out decimal d)) return d;
                if (value.TryGetValue(out string s)) return s;
                return value.ToString();
            }

            return node;
        }

        /// <summary>
        /// Reads a property case-insensitively.
        /// </summary>
        public static JsonNode GetProperty(JsonObject entity, string name)
        {
            if (entity == null)
            {
                return null;
            }

            if (entity.TryGetPropertyValue(name, out var node))
            {
                return node;
            }

            // When no exact name matches, the first property whose name matches ignoring case is
            // used; OData property names are case-sensitive, so a name with the wrong case finds a
            // value here where the standard finds none.
            return entity.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        private static int? ParseCount(string text, string name)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            if (!int.TryParse(text, out var n) || n < 0)
            {
                throw new FormatException($"{name} must be a whole number not below zero: '{text}'");
            }

            return n;
        }

        private static IEnumerable<string> SplitTopLevel(string text)
        {
            var depth = 0;
            var quoted = false;
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && c == ',')
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }

            yield return text.Substring(start);
        }

        private static bool IsTrue(object value) => value is bool b && b;

        private static string ToText(object value) => value is DateTimeOffset d
            ? d.ToString("o", CultureInfo.InvariantCulture)
            : Convert.ToString(value, CultureInfo.InvariantCulture);

        private static bool TryGuid(object value, out Guid guid)
        {
            if (value is Guid g)
            {
                guid = g;
                return true;
            }

            return Guid.TryParse(value as string, out guid);
        }

        private static bool TryDate(object value, out DateTimeOffset date)
        {
            if (value is DateTimeOffset d)
            {
                date = d;
                return true;
            }

            return DateTimeOffset.TryParse(value as string, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal, out date);
        }

        private static bool TryNumber(object value, out decimal number)
        {
            if (value is decimal d)
            {
                number = d;
                return true;
            }

            return decimal.TryParse(value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private static List<(string Kind, string Text)> Tokenize(string text)
        {
            var tokens = new List<(string, string)>();
            var position = 0;
            while (position < text.Length)
            {
                if (string.IsNullOrWhiteSpace(text.Substring(position)))
                {
                    break;
                }

                var match = _tokenRegex.Match(text, position);
                if (!match.Success)
                {
                    throw new FormatException($"Cannot read the query at position {position}: '{text.Substring(position)}'");
                }

                foreach (var kind in new[] { "guid", "date", "num", "str", "typed", "id", "punct" })
                {
                    if (match.Groups[kind].Success)
                    {
                        tokens.Add(kind == "typed"
                            ? (match.Groups["typed"].Value.ToLowerInvariant(), match.Groups["tstr"].Value.Replace("''", "'"))
                            : (kind, kind == "str" ? match.Groups[kind].Value.Replace("''", "'") : match.Groups[kind].Value));
                        break;
                    }
                }

                position = match.Index + match.Length;
            }

            return tokens;
        }

        /// <summary>
        /// The entity being tested and any lambda variables in force.
        /// </summary>
        private sealed class Scope
        {
            public Scope(JsonObject root)
            {
                Root = root;
                Variables = new Dictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase);
            }

            public JsonObject Root { get; }

            public Dictionary<string, JsonNode> Variables { get; }

            public Scope With(string name, JsonNode value)
            {
                var scope = new Scope(Root);
                foreach (var pair in Variables) scope.Variables[pair.Key] = pair.Value;
                scope.Variables[name] = value;
                return scope;
            }
        }

        /// <summary>
        /// Recursive descent parser building evaluators over a Scope.
        /// </summary>
        private sealed class Parser
        {
            private static readonly string[] _comparisons = { "eq", "ne", "gt", "ge", "lt", "le" };
            private readonly List<(string Kind, string Text)> _tokens;
            private int _index;

            public Parser(List<(string Kind, string Text)> tokens)
            {
                _tokens = tokens;
            }

            public void ExpectEnd()
            {
                if (_index < _tokens.Count)
                {
                    throw new FormatException($"Unexpected '{_tokens[_index].Text}' in the query");
                }
            }

            public Func<Scope, object> ParseExpression()
            {
                var left = ParseAnd();
                while (IsWord("or"))
                {
                    _index++;
                    var l = left;
                    var r = ParseAnd();
                    left = s => IsTrue(l(s)) || IsTrue(r(s));
                }

                return left;
            }

            private Func<Scope, object> ParseAnd()
            {
                var left = ParseNot();
                while (IsWord("and"))
                {
                    _index++;
                    var l = left;
                    var r = ParseNot();
                    left = s => IsTrue(l(s)) && IsTrue(r(s));
                }

                return left;
            }

            private Func<Scope, object> ParseNot()
            {
                if (IsWord("not"))
                {
                    _index++;
                    var operand = ParseNot();
                    return s => !IsTrue(operand(s));
                }

                return ParseComparison();
            }

            private Func<Scope, object> ParseComparison()
            {
                var left = ParsePrimary();
                if (IsWord("in"))
                {
                    _index++;
                    Expect("(");
                    var options = ParseArguments();
                    return s =>
                    {
                        var value = left(s);
                        return options.Any(o => Compare(value, o(s)) == 0);
                    };
                }

                // Only the six comparison words are read as operators; OData's arithmetic
                // operators add, sub, mul, div and mod, and the has operator, are not, so a filter
                // that uses them ends in a FormatException from Expect or ExpectEnd.
                var op = _index < _tokens.Count && _tokens[_index].Kind == "id"
                    ? _comparisons.FirstOrDefault(c => c == _tokens[_index].Text.ToLowerInvariant())
                    : null;
                if (op == null)
                {
                    return left;
                }

                _index++;
                var right = ParsePrimary();
                return s =>
                {
                    var result = Compare(left(s), right(s));
                    switch (op)
                    {
                        case "eq": return result == 0;
                        case "ne": return result != 0;
                        case "gt": return result > 0;
                        case "ge": return result >= 0;
                        case "lt": return result < 0;
                        default: return result <= 0;
                    }
                };
            }

            private Func<Scope, object> ParsePrimary()
            {
                if (_index >= _tokens.Count)
                {
                    throw new FormatException("The query ends too early");
                }

                var (kind, text) = _tokens[_index++];
                switch (kind)
                {
                    case "punct" when text == "(":
                        var inner = ParseExpression();
                        Expect(")");
                        return inner;
                    case "str":
                        return s => text;
                    case "num":
                        var number = decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                        return s => number;
                    case "guid":
                        var guid = Guid.Parse(text);
                        return s => guid;
                    case "date":
                    case "datetime":
                    case "datetimeoffset":
                        var date = DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                        return s => date;
                    case "id":
                        return ParseIdentifier(text);
                    case "punct":
                        throw new FormatException($"Unexpected '{text}' in the query");
                    default:
                        // Other typed literals, such as Namespace.Enum'Name', compare by their text.
                        return s => text;
                }
            }

            private Func<Scope, object> ParseIdentifier(string text)
            {
                var lower = text.ToLowerInvariant();
                if (lower == "true" || lower == "false")
                {
                    var b = lower == "true";
                    return s => b;
                }

                if (lower == "null")
                {
                    return s => null;
                }

                if (IsPunct("("))
                {
                    _index++;
                    var slash = text.LastIndexOf('/');
                    var last = slash < 0 ? lower : lower.Substring(slash + 1);
                    if (slash > 0 && (last == "any" || last == "all"))
                    {
                        return ParseLambda(text.Substring(0, slash), last == "all");
                    }

                    return Function(lower, ParseArguments());
                }

                var segments = text.Split('/');
                return s => ToValue(Resolve(s, segments));
            }

            private Func<Scope, object> ParseLambda(string path, bool all)
            {
                var segments = path.Split('/');
                if (IsPunct(")"))
                {
                    _index++;
                    return s => Resolve(s, segments) is JsonArray a && a.Count > 0;
                }

                var variable = _tokens[_index++].Text;
                Expect(":");
                var body = ParseExpression();
                Expect(")");
                return s =>
                {
                    var array = Resolve(s, segments) as JsonArray ?? new JsonArray();
                    return all
                        ? array.All(e => IsTrue(body(s.With(variable, e))))
                        : array.Any(e => IsTrue(body(s.With(variable, e))));
                };
            }

            private static JsonNode Resolve(Scope scope, string[] segments)
            {
                JsonNode node;
                var start = 0;
                if (scope.Variables.TryGetValue(segments[0], out var bound))
                {
                    node = bound;
                    start = 1;
                }
                else
                {
                    node = scope.Root;
                }

                for (var i = start; i < segments.Length && node != null; i++)
                {
                    node = GetProperty(node as JsonObject, segments[i]);
                }

                return node;
            }

            private List<Func<Scope, object>> ParseArguments()
            {
                var arguments = new List<Func<Scope, object>>();
                if (IsPunct(")"))
                {
                    _index++;
                    return arguments;
                }

                while (true)
                {
                    arguments.Add(ParseExpression());
                    if (IsPunct(","))
                    {
                        _index++;
                        continue;
                    }

                    Expect(")");
                    return arguments;
                }
            }

            private static Func<Scope, object> Function(string name, List<Func<Scope, object>> args)
            {
                string Text(Scope s, int i) => args[i](s) == null ? null : ToText(args[i](s));
                DateTimeOffset? Date(Scope s) => TryDate(args[0](s), out var d) ? d : (DateTimeOffset?)null;
                switch (name)
                {
                    case "contains": return s => Text(s, 0)?.Contains(Text(s, 1) ?? "", StringComparison.Ordinal) ?? false;
                    case "substringof": return s => Text(s, 1)?.Contains(Text(s, 0) ?? "", StringComparison.Ordinal) ?? false;
                    case "startswith": return s => Text(s, 0)?.StartsWith(Text(s, 1) ?? "", StringComparison.Ordinal) ?? false;
                    case "endswith": return s => Text(s, 0)?.EndsWith(Text(s, 1) ?? "", StringComparison.Ordinal) ?? false;
                    case "tolower": return s => Text(s, 0)?.ToLowerInvariant();
                    case "toupper": return s => Text(s, 0)?.ToUpperInvariant();
                    case "trim": return s => Text(s, 0)?.Trim();
                    case "concat": return s => string.Concat(args.Select((a, i) => Text(s, i)));
                    case "length": return s => (decimal?)Text(s, 0)?.Length;
                    case "indexof": return s => (decimal?)Text(s, 0)?.IndexOf(Text(s, 1) ?? "", StringComparison.Ordinal);
                    case "substring":
                        return s =>
                        {
                            var value = Text(s, 0) ?? "";
                            var from = Math.Min(value.Length, (int)Convert.ToDecimal(args[1](s)));
                            return args.Count > 2 ? value.Substring(from, Math.Min(value.Length - from, (int)Convert.ToDecimal(args[2](s)))) : value.Substring(from);
                        };
                    case "year": return s => (decimal?)Date(s)?.Year;
                    case "month": return s => (decimal?)Date(s)?.Month;
                    case "day": return s => (decimal?)Date(s)?.Day;
                    // Other standard OData functions, such as round, floor, ceiling, hour, minute,
                    // second and now, are not supported here and throw a FormatException; function
                    // names are matched after lowering their case.
                    default: throw new FormatException($"Unknown function '{name}'");
                }
            }

            private bool IsWord(string word) =>
                _index < _tokens.Count && _tokens[_index].Kind == "id" && string.Equals(_tokens[_index].Text, word, StringComparison.OrdinalIgnoreCase);

            private bool IsPunct(string punct) =>
                _index < _tokens.Count && _tokens[_index].Kind == "punct" && _tokens[_index].Text == punct;

            private void Expect(string punct)
            {
                if (!IsPunct(punct))
                {
                    throw new FormatException($"Expected '{punct}' in the query");
                }

                _index++;
            }
        }
    }
}
