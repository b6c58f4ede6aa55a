using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Torrimex.Print.PrinterApi.Model;
using Newtonsoft.Json;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class CustomFormatExtensions
    {
        /// <summary>
        /// A stored compound format, read into builder controls.
        ///
        /// Anything that cannot be written back exactly comes back as advanced, with its text
        /// intact: guessing at a round trip here is how a '.' inside a quoted string gets moved,
        /// and those are the formats seeded in the database.
        /// </summary>
        public static CustomFormatDefinition ToCustomFormatDefinition(this string json)
        {
            // OriginalJson is kept on every path, so an advanced or empty definition can still be
            // written back as the text it was read from.
            var definition = CustomFormatDefinition.Empty();
            definition.OriginalJson = json;

            if (string.IsNullOrWhiteSpace(json))
            {
                // Null, empty or whitespace input gives an empty, non-advanced definition with no
                // pattern and no parts.
                return definition;
            }

            LabelTemplatePropertyMappingCustomFormat stored;
            try
            {
                stored = JsonConvert.DeserializeObject<LabelTemplatePropertyMappingCustomFormat>(json);
            }
            catch (Exception)
            {
                return Advanced(definition, "The stored text is not valid JSON.");
            }

            if (stored == null)
            {
                return Advanced(definition, "The stored text is not a custom format.");
            }

            definition.LiteralPattern = stored.FormatString;
            // A missing FormatValues list is read as empty, so a stored pattern with no values
            // still reaches the round-trip check.
            var values = stored.FormatValues
                         ?? new List<LabelTemplatePropertyMappingCustomFormatValue>();

            // No pattern, no formats and no formatter: nothing was configured to round trip.
            if (stored.FormatString == null && values.All(v => v.Selector == null && v.ConversionString == null))
            {
                return definition;
            }

            foreach (var value in values)
            {
                // A value with no selector is fixed text, and its conversion string is the text
                // itself rather than an expression.
                if (value.Selector == null)
                {
                    definition.Parts.Add(CustomFormatPart.ForConstant(value.ConversionString));
                    continue;
                }

                var part = CustomFormatPart.ForField(value.Selector);
                if (!string.IsNullOrEmpty(value.ConversionString)
                    && !TryReadTransforms(value.ConversionString, value.Selector, part.Transforms))
                {
                    // A stored pattern means the output was written exactly, so the advanced
                    // definition may still be saved; with no pattern it is an error.
                    return Advanced(definition, "The conversion for '" + value.Selector + "' uses an expression "
                                                + "the builder cannot show. It will be saved and used exactly as typed.",
                                    stored.FormatString != null);
                }

                definition.Parts.Add(part);
            }

            // Reads the conversions back through the same renderer that wrote them and refuses
            // the builder if anything differs, so the token comparison in TryReadTransforms
            // cannot be the thing that hides a change.
            if (!ConversionsRoundTrip(definition, values))
            {
                return Advanced(definition, "The stored conversion text differs from what the builder would produce. "
                                            + "It will be saved and used exactly as typed.",
                                stored.FormatString != null);
            }

            return definition;
        }

        /// <summary>
        /// Renders the definition in exactly the same shape the engine stores, so a compound
        /// format saved through the builder and one seeded by hand are indistinguishable.
        /// </summary>
        public static string ToCustomFormatJson(this CustomFormatDefinition definition)
        {
            if (definition == null)
            {
                return null;
            }

            // An advanced format is its original text; nothing is generated for these.
            if (definition.IsAdvanced)
            {
                return definition.OriginalJson;
            }

            var rendered = new LabelTemplatePropertyMappingCustomFormat
            {
                FormatString = definition.LiteralPattern,
                FormatValues = definition.Parts.Select(ToFormatValue).ToList()
            };

            return JsonConvert.SerializeObject(rendered);
        }

        /// <summary>
        /// The pattern refers to transforms by position, so it has to follow any change to the
        /// list. {n} is rewritten to where that transform is now and removed when it was deleted.
        /// </summary>
        public static void RenumberPlaceholders(this CustomFormatDefinition definition, IList<int> previousOrder)
        {
            if (definition?.LiteralPattern == null || previousOrder == null)
            {
                return;
            }

            // Plain, aligned and formatted placeholders such as {2}, {2,5} or {2:N} are
            // rewritten, keeping whatever follows the number.
            definition.LiteralPattern = Regex.Replace(
                definition.LiteralPattern,
                "\\{(\\d+)([,:][^}]*)?\\}",
                match =>
                {
                    // The regex only captures digits, so the parse succeeds unless the number
                    // overflows an int.
                    var previous = int.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                    // previousOrder[new] = old, so with previousOrder [2, 0] the old {2} becomes
                    // {0}, the old {0} becomes {1}, and the old {1} is dropped.
                    var now = previousOrder.IndexOf(previous);
                    return now < 0 ? string.Empty : "{" + now + match.Groups[2].Value + "}";
                });
        }

        /// <summary>
        /// Plain-language issues with the definition, for display next to the output pattern.
        /// An empty result does not mean the definition is valid — only that nothing here is
        /// worth flagging.
        /// </summary>
        public static CustomFormatValidationResult Validate(
            this CustomFormatDefinition definition,
            IEnumerable<string> availableSubstringNames = null)
        {
            var result = new CustomFormatValidationResult();

            if (definition == null)
            {
                result.Messages.Add(CustomFormatValidationMessage.Error("There is no format to check."));
                return result;
            }

            if (definition.IsAdvanced)
            {
                var reason = definition.AdvancedReason ?? "This format cannot be shown in the builder.";
                result.Messages.Add(definition.AdvancedCanStillBeSaved
                    ? CustomFormatValidationMessage.Warning(reason)
                    : CustomFormatValidationMessage.Error(reason));
                return result;
            }

            var pattern = definition.LiteralPattern;
            if (pattern == null)
            {
                result.Messages.Add(CustomFormatValidationMessage.Error("The output pattern is empty, so this field would print blank."));
                return result;
            }

            ValidatePattern(pattern, definition.Parts.Count, result);

            // Names are compared in their substring form on both sides, so a selector matches
            // however each side spells it.
            var sub = new HashSet<string>((availableSubstringNames ?? Enumerable.Empty<string>())
                .Where(n => !string.IsNullOrEmpty(n))
                .Select(n => n.AsSubstringName()));

            for (var i = 0; i < definition.Parts.Count; i++)
            {
                var part = definition.Parts[i];

                if (part.Source == CustomFormatPartSource.Constant)
                {
                    if (string.IsNullOrEmpty(part.ConstantValue))
                    {
                        result.Messages.Add(CustomFormatValidationMessage.Warning(
                            "Part " + (i + 1) + " is a fixed text with nothing in it, so it adds nothing.", i));
                    }

                    continue;
                }

                if (string.IsNullOrEmpty(part.Selector))
                {
                    result.Messages.Add(CustomFormatValidationMessage.Error(
                        "Part " + (i + 1) + " has no label field chosen.", i));
                    continue;
                }

                // With no available names supplied, the field check is skipped rather than
                // flagging every part.
                if (sub.Any() && !sub.Contains(part.Selector.AsSubstringName()))
                {
                    result.Messages.Add(CustomFormatValidationMessage.Warning(
                        "Part " + (i + 1) + " uses '" + part.Selector + "', which is not a field this template offers. "
                        + "It will print blank unless the template supplies it.", i));
                }
            }

            return result;
        }

        private static void ValidatePattern(string pattern, int partCount, CustomFormatValidationResult result)
        {
            // "{{" and "}}" are escapes for a literal brace and are not indexes.
            var withoutEscapes = pattern.Replace("{{", "\0").Replace("}}", "\0");
            var indexes = Regex.Matches(withoutEscapes, "\\{([^}]*)\\}")
                              .Cast<Match>()
                              .Select(m => m.Groups[1].Value)
                              .ToList();

            foreach (var index in indexes)
            {
                // "{1,-5:N2}" reduces to "1": alignment and format are ignored when checking the
                // index.
                var number = index.Split(',')[0].Split(':')[0];
                if (!int.TryParse(number, System.Globalization.NumberStyles.Integer,
                                  System.Globalization.CultureInfo.InvariantCulture, out var parsed))
                {
                    result.Messages.Add(CustomFormatValidationMessage.Error(
                        "The output pattern contains {" + index + "}. Parts are referred to by number, so "
                        + "use {0} for the first part. To print a real brace, double it as {{ or }}."));
                    continue;
                }

                // Indexes are zero based, so with 2 parts {2} is reported as part 3 of 2.
                if (parsed >= partCount)
                {
                    result.Messages.Add(CustomFormatValidationMessage.Error(
                        "The output pattern refers to part " + (parsed + 1) + ", but there are only " + partCount + "."));
                }
            }

            // Indexes that fail to parse were already reported above and are left out here, so
            // they do not mark any part as used.
            var used = indexes
                .Select(i => i.Split(',')[0].Split(':')[0])
                .Select(i => int.TryParse(i, System.Globalization.NumberStyles.Integer,
                                          System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : -1)
                .Where(v => v >= 0)
                .ToList();

            for (var i = 0; i < partCount; i++)
            {
                if (!used.Contains(i))
                {
                    result.Messages.Add(CustomFormatValidationMessage.Warning(
                        "Part " + (i + 1) + " is not used in the output pattern, so it will not appear.", i));
                }
            }

            var stray = withoutEscapes.Replace("\0", string.Empty);
            // Each matched placeholder accounts for one { and one }, so any extra brace makes the
            // counts differ.
            if (Regex.Matches(stray, "\\{").Count != indexes.Count
                || Regex.Matches(stray, "\\}").Count != indexes.Count)
            {
                result.Messages.Add(CustomFormatValidationMessage.Error(
                    "The output pattern has a stray { or }. To print a real brace, double it as {{ or }}."));
            }
        }

        /// <summary>
        /// The expression for one part, exactly as the engine's method builder writes it.
        ///
        /// A part with no transforms is serialised with a null ConversionString — two engine
        /// mechanisms read that differently, so it must not be guessed from an empty list.
        /// NeedsGuard exists so a value that can legitimately be empty comes back as typed
        /// rather than as a predicate that only holds by accident.
        /// </summary>
        public static string ToConversionString(this CustomFormatPart part)
        {
            // A fixed text part renders as its constant; a null part renders as null.
            if (part == null || part.Source == CustomFormatPartSource.Constant)
            {
                return part?.ConstantValue;
            }

            if (part.Transforms == null || !part.Transforms.Any())
            {
                // Null, not the bare selector, so a part saved with no transforms keeps its null
                // ConversionString.
                return null;
            }

            var expression = part.Selector;

            foreach (var transform in part.Transforms)
            {
                // Transforms with no kind are skipped, so they add nothing to the expression.
                if (transform?.Kind == null)
                {
                    continue;
                }

                if (transform.Kind.WrapsExpression)
                {
                    expression = transform.Kind.RenderWrap(expression, transform.ArgumentValues);
                    continue;
                }

                var fragment = transform.Kind.RenderFragment(transform.ArgumentValues);

                if (transform.Guarded && transform.Kind.NeedsGuard)
                {
                    var guard = expression + "." + transform.Kind.RenderGuard(transform.ArgumentValues);
                    // When the guard fails, the expression falls back to the bare selector, which
                    // drops every earlier transform too, not only this one.
                    expression = "iif(" + guard + ", " + expression + "." + fragment + ", " + part.Selector + ")";
                }
                else
                {
                    expression = expression + "." + fragment;
                }
            }

            return expression;
        }

        private static LabelTemplatePropertyMappingCustomFormatValue ToFormatValue(CustomFormatPart part)
        {
            return new LabelTemplatePropertyMappingCustomFormatValue
            {
                // A fixed text part carries no selector: the engine recognises it by the absent
                // FormatName and takes the whole conversion string verbatim.
                Selector = part.Source == CustomFormatPartSource.Constant ? null : part.Selector,
                ConversionString = part.ToConversionString()
            };
        }

        private static CustomFormatDefinition Advanced(CustomFormatDefinition definition,
                                                       string reason,
                                                       bool canStillBeSaved = false)
        {
            definition.IsAdvanced = true;
            definition.AdvancedReason = reason;
            // A definition that wrote its output exactly but has no controls to show for it keeps
            // that output — "save as advanced" must not have to change the printed result. A pattern
            // that would not compile is the one case that still has to stop.
            definition.AdvancedCanStillBeSaved = canStillBeSaved;
            // The parts are cleared so that an advanced definition can only be written back from
            // OriginalJson.
            definition.Parts = new System.Collections.ObjectModel.ObservableCollection<CustomFormatPart>();
            return definition;
        }

        private static bool ConversionsRoundTrip(CustomFormatDefinition definition,
                                                 IList<LabelTemplatePropertyMappingCustomFormatValue> source)
        {
            // Constant values become parts too, so the counts differ only if reading stopped
            // early.
            if (definition.Parts.Count != source.Count)
            {
                return false;
            }

            for (var i = 0; i < source.Count; i++)
            {
                var expected = source[i].ConversionString;
                var actual = definition.Parts[i].ToConversionString();

                // A generated expression for a part the engine writes as a formatted field is the
                // field's own name, so either form of "nothing was configured" must be accepted.
                if (expected == definition.Parts[i].Selector && actual == null)
                {
                    continue;
                }

                if (!string.Equals(expected, actual, StringComparison.Ordinal))
                {
                    return false;
                }
            }

            return true;
        }

        private static readonly Regex CallPattern = new Regex(
            "^(?<name>[A-Za-z]+)\\((?<args>.*)\\)(\\[(?<index>\\d+)\\])?$",
            RegexOptions.Compiled);

        /// <summary>
        /// Reads an expression the engine itself can build back into transforms on the part.
        ///
        /// Anything that cannot be rebuilt byte for byte is rejected, including anything that
        /// names a method this version of the builder does not know: an expression the builder
        /// cannot write back is saved as advanced rather than silently normalised.
        /// </summary>
        private static bool TryReadTransforms(string expression, string selector, ICollection<CustomFormatTransform> into)
        {
            // The bare field, which the engine writes as its presentation format (a date, for
            // instance) and stores with no conversion at all.
            if (string.Equals(expression, selector, StringComparison.Ordinal))
            {
                return true;
            }

            // The concatenation the "B{0} SN {1}" pattern compiles to, e.g. `Desc + " "`.
            if (TryReadConcat(expression, selector, into))
            {
                return true;
            }

            // Guards are checked before the call pattern, whose arguments may contain anything.
            if (expression.StartsWith("iif(", StringComparison.Ordinal))
            {
                return TryReadGuarded(expression, selector, into);
            }

            // ToNotNull wraps the expression rather than hanging off it.
            if (expression.StartsWith("np(", StringComparison.Ordinal))
            {
                return TryReadNullDefault(expression, selector, into);
            }

            // DateOnly, Date, Round and WordWrapLine position their own parenthesis.
            if (expression.StartsWith("(DynamicLinqExtensions.", StringComparison.Ordinal))
            {
                return TryReadTypedWrap(expression, selector, into);
            }

            var tokens = SplitTopLevel(expression, '.');
            // Every chain has to begin with this part's own selector, so an expression about
            // another field is rejected.
            if (tokens.Count < 2 || tokens[0] != selector)
            {
                return false;
            }

            for (var i = 1; i < tokens.Count; i++)
            {
                var parsed = ReadFragment(tokens[i]);
                if (parsed == null)
                {
                    return false;
                }

                parsed.Guarded = false;
                into.Add(parsed);
            }

            return true;
        }

        /// <summary>
        /// `np(&lt;value&gt;, "&lt;fallback&gt;")` — the wrapped value is printed when it is empty.
        /// </summary>
        private static bool TryReadNullDefault(string expression, string selector, ICollection<CustomFormatTransform> into)
        {
            var open = expression.IndexOf('(');
            // The np( call has to close at the last character, so trailing text such as
            // np(...).Trim() is rejected.
            if (open < 0 || MatchingParen(expression, open) != expression.Length - 1)
            {
                return false;
            }

            var arguments = SplitTopLevel(expression.Substring(open + 1, expression.Length - open - 2), ',');
            if (arguments.Count != 2)
            {
                return false;
            }

            // The wrapped value is read first, so its transforms come before the NullDefault in
            // the list, the order the renderer applies them in.
            if (!TryReadTransforms(arguments[0].Trim(), selector, into))
            {
                return false;
            }

            var transform = CustomFormatTransform.Create(CustomFormatTransformKind.NullDefault,
                                                          Unquote(arguments[1].Trim()));
            transform.Guarded = false;
            into.Add(transform);
            return true;
        }

        /// <summary>
        /// A date, time or rounding expression. These are the only ways the engine changes the
        /// type of what it prints, and printing a date as its ToString() is not equivalent.
        /// </summary>
        private static bool TryReadTypedWrap(string expression, string selector, ICollection<CustomFormatTransform> into)
        {
            if (!expression.EndsWith(")", StringComparison.Ordinal))
            {
                return false;
            }

            // The outer parenthesis has to close at the end, so "(A) + (B)" is not read as a
            // single wrap.
            var close = MatchingParen(expression, 0);
            if (close != expression.Length - 1)
            {
                return false;
            }

            var call = expression.Substring(1, expression.Length - 2).Trim();
            if (!call.StartsWith("DynamicLinqExtensions.", StringComparison.Ordinal))
            {
                return false;
            }

            var open = call.IndexOf('(');
            if (open < 0 || MatchingParen(call, open) != call.Length - 1)
            {
                return false;
            }

            var method = call.Substring("DynamicLinqExtensions.".Length, open - "DynamicLinqExtensions.".Length);

            var arguments = SplitTopLevel(call.Substring(open + 1, call.Length - open - 2), ',');
            if (!arguments.Any())
            {
                return false;
            }

            // The argument count includes the wrapped value, so Date(x, "fmt") counts 2.
            var kind = TypedWrapKind(method, arguments.Count);
            if (kind == null)
            {
                return false;
            }

            if (!TryReadTransforms(arguments[0].Trim(), selector, into))
            {
                return false;
            }

            var rest = arguments.Skip(1).Select(a => Unquote(a.Trim()));
            var transform = CustomFormatTransform.Create(kind, rest.ToArray());
            transform.Guarded = false;
            into.Add(transform);
            return true;
        }

        private static CustomFormatTransformKind TypedWrapKind(string method, int argumentCount)
        {
            switch (method)
            {
                case "DateOnly" when argumentCount == 1:
                    return CustomFormatTransformKind.DateOnly;
                case "TimeOnly" when argumentCount == 1:
                    return CustomFormatTransformKind.TimeOnly;
                case "Date" when argumentCount == 2:
                    return CustomFormatTransformKind.DateFormat;
                case "Round" when argumentCount == 2:
                    return CustomFormatTransformKind.RoundTo;
                case "WordWrapLine" when argumentCount == 3:
                    return CustomFormatTransformKind.WordWrapLine;
                default:
                    return null;
            }
        }

        /// <summary>
        /// `&lt;inner&gt; + "&lt;suffix&gt;"` — the Concat transform's own shape.
        /// </summary>
        private static bool TryReadConcat(string expression, string selector, ICollection<CustomFormatTransform> into)
        {
            var concat = SplitTopLevel(expression, '+');
            if (concat.Count != 2)
            {
                return false;
            }

            var literal = concat[1].Trim();
            // Only a quoted literal on the right is accepted; two fields joined by + are rejected.
            if (literal.Length < 2 || !literal.StartsWith("\"", StringComparison.Ordinal) || !literal.EndsWith("\"", StringComparison.Ordinal))
            {
                return false;
            }

            if (!TryReadTransforms(concat[0].Trim(), selector, into))
            {
                return false;
            }

            var transform = CustomFormatTransform.Create(CustomFormatTransformKind.Concat, Unquote(literal));
            transform.Guarded = false;
            into.Add(transform);
            return true;
        }

        private static bool TryReadGuarded(string expression, string selector, ICollection<CustomFormatTransform> into)
        {
            // Index 3 is the '(' of "iif(".
            var guardEnd = MatchingParen(expression, 3);
            if (guardEnd < 0)
            {
                return false;
            }

            var guardParts = SplitTopLevel(expression.Substring(4, guardEnd - 4), ',');
            // iif takes a condition, a value and a fallback; the guard fragment is read from the
            // value at index 1.
            if (guardParts.Count != 3)
            {
                return false;
            }

            // The guard names a single fragment, which is what keeps it attached to the part it belongs to.
            var guardMember = guardParts[1].Trim();
            var guardTokens = SplitTopLevel(guardMember, '.');
            if (guardTokens.Count < 2)
            {
                return false;
            }

            var guardFragment = guardTokens.Last();
            var guardOwner = string.Join(".", guardTokens.Take(guardTokens.Count - 1));

            if (!TryReadTransforms(guardOwner, selector, into))
            {
                return false;
            }

            var guard = ReadFragment(guardFragment);
            // Only kinds that declare NeedsGuard may sit inside an iif, because only those are
            // rendered guarded.
            if (guard == null || !guard.Kind.NeedsGuard)
            {
                return false;
            }

            guard.Guarded = true;
            into.Add(guard);

            // The trailing fragments that follow the guard apply outside it.
            var trailing = expression.Substring(guardEnd + 1);
            if (trailing.Length == 0)
            {
                return true;
            }

            if (!trailing.StartsWith(".", StringComparison.Ordinal))
            {
                return false;
            }

            foreach (var token in SplitTopLevel(trailing.Substring(1), '.'))
            {
                var parsed = ReadFragment(token);
                if (parsed == null)
                {
                    return false;
                }

                parsed.Guarded = false;
                into.Add(parsed);
            }

            return true;
        }

        private static CustomFormatTransform ReadFragment(string fragment)
        {
            var match = CallPattern.Match(fragment.Trim());
            if (!match.Success)
            {
                return null;
            }

            var name = match.Groups["name"].Value;
            var arguments = SplitTopLevel(match.Groups["args"].Value, ',')
                .Select(a => Unquote(a.Trim()))
                .Where(a => a != null)
                .ToList();

            // The index applies to Split only, the rest are registered as a single token.
            if (match.Groups["index"].Success)
            {
                return name == "Split" && arguments.Count == 1
                    ? Build(CustomFormatTransformKind.SplitTake, arguments[0], match.Groups["index"].Value)
                    : null;
            }

            switch (name)
            {
                case "Substring" when arguments.Count == 1:
                    return Build(CustomFormatTransformKind.Substring, arguments.ToArray());
                case "Substring" when arguments.Count == 2:
                    return Build(CustomFormatTransformKind.SubstringRange, arguments.ToArray());
                case "Remove" when arguments.Count == 1:
                    return Build(CustomFormatTransformKind.Remove, arguments.ToArray());
                case "Remove" when arguments.Count == 2:
                    return Build(CustomFormatTransformKind.RemoveRange, arguments.ToArray());
                case "Insert" when arguments.Count == 2:
                    return Build(CustomFormatTransformKind.Insert, arguments.ToArray());
                case "PadLeft" when arguments.Count == 2:
                    return Build(CustomFormatTransformKind.PadLeft, arguments.ToArray());
                case "PadRight" when arguments.Count == 2:
                    return Build(CustomFormatTransformKind.PadRight, arguments.ToArray());
                case "Replace" when arguments.Count == 2:
                    return Build(CustomFormatTransformKind.Replace, arguments.ToArray());
                case "Trim" when arguments.Count == 0:
                    return Build(CustomFormatTransformKind.Trim);
                case "TrimStart" when arguments.Count == 0:
                    return Build(CustomFormatTransformKind.TrimStart);
                case "TrimEnd" when arguments.Count == 0:
                    return Build(CustomFormatTransformKind.TrimEnd);
                case "ToUpper" when arguments.Count == 0:
                    return Build(CustomFormatTransformKind.ToUpper);
                case "ToLower" when arguments.Count == 0:
                    return Build(CustomFormatTransformKind.ToLower);
                default:
                    return null;
            }
        }

        private static CustomFormatTransform Build(CustomFormatTransformKind kind, params string[] arguments)
        {
            var transform = CustomFormatTransform.Create(kind, arguments);
            transform.Guarded = false;
            return transform;
        }

        /// <summary>
        /// Removes the outer quotes from an argument; an empty argument comes back as null and
        /// an unquoted one as it is.
        /// </summary>
        private static string Unquote(string value)
        {
            if (value.Length == 0)
            {
                return null;
            }

            if (value.Length >= 2
                && ((value[0] == '"' && value[value.Length - 1] == '"')
                    || (value[0] == '\'' && value[value.Length - 1] == '\'')))
            {
                // Undoes Quoted and Char: \\, \" and \' each become the character after the
                // backslash.
                return Regex.Replace(value.Substring(1, value.Length - 2), @"\\([\\""'])", "$1");
            }

            return value;
        }

        /// <summary>
        /// Splits at the top level, keeping any separator that appears inside quotes or brackets.
        /// </summary>
        private static IList<string> SplitTopLevel(string value, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            var depth = 0;
            // '\0' stands for no open quote, so a NUL character inside the value would end quote
            // tracking.
            char quote = default;

            foreach (var ch in value)
            {
                // Inside quotes every character is literal, including brackets and separators, and
                // the matching quote closes it; escaped quotes are not recognised.
                if (quote != default(char))
                {
                    current.Append(ch);
                    if (ch == quote)
                    {
                        quote = default(char);
                    }

                    continue;
                }

                switch (ch)
                {
                    case '"':
                    case '\'':
                        quote = ch;
                        current.Append(ch);
                        continue;
                    case '(':
                    case '[':
                        depth++;
                        break;
                    case ')':
                    case ']':
                        // Depth is not checked for going negative, so a stray closing bracket lets
                        // later separators split at depth -1... no: they stop splitting until
                        // depth returns to 0.
                        depth--;
                        break;
                }

                if (ch == separator && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    continue;
                }

                current.Append(ch);
            }

            // The last piece is always added, so an empty input gives one empty string and a value
            // with no separator gives itself.
            parts.Add(current.ToString());
            return parts;
        }

        /// <summary>
        /// The index of the bracket that closes the one at <paramref name="openIndex"/>.
        /// Brackets inside quotes are not counted.
        /// </summary>
        private static int MatchingParen(string value, int openIndex)
        {
            var depth = 0;
            char quote = default;

            for (var i = openIndex; i < value.Length; i++)
            {
                var ch = value[i];

                if (quote != default(char))
                {
                    if (ch == quote)
                    {
                        quote = default(char);
                    }

                    continue;
                }

                if (ch == '"' || ch == '\'')
                {
                    quote = ch;
                    continue;
                }

                // Only parentheses are counted here, unlike SplitTopLevel, which also counts
                // square brackets.
                if (ch == '(')
                {
                    depth++;
                    continue;
                }

                if (ch == ')' && --depth == 0)
                {
                    return i;
                }
            }

            // -1 when the bracket is never closed, or when openIndex is not an opening bracket.
            return -1;
        }
    }
}
