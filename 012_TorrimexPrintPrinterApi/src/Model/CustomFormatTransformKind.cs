/*
 * Defines a fixed catalogue of named transforms, each turning the argument strings a user typed
 * into text for an expression applied to a part's value. A kind is built either as a fragment, a
 * call appended to the value with an optional length-check guard, or as a wrap, which surrounds an
 * already-rendered inner expression. Argument text passes through the private Arg, Int, Num,
 * Quoted and Char helpers, so missing or unparseable input renders as a default rather than
 * failing. FromName recovers a kind from its stored Name by searching All.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    ///     The closed set of transforms the Label Designer exposes. Each renders as a C#-shaped
    ///     expression applied to a part's value before the parts are concatenated.
    /// </summary>
    public sealed class CustomFormatTransformKind
    {
        /// <summary>
        ///     Every transform kind.
        /// </summary>
        public static IEnumerable<CustomFormatTransformKind> All => new[]
        {
            Substring,
            SubstringRange,
            Remove,
            RemoveRange,
            Insert,
            SplitTake,
            PadLeft,
            PadRight,
            Replace,
            Trim,
            TrimStart,
            TrimEnd,
            ToUpper,
            ToLower,
            Concat,
            NullDefault,
            DateOnly,
            TimeOnly,
            DateFormat,
            RoundTo,
            WordWrapLine
        };

        /// <summary>
        /// Set only by the wrapping constructor; its presence is what makes WrapsExpression true.
        /// </summary>
        private readonly Func<string, IList<string>, string> _wrap;
        /// <summary>
        /// Set only by the fragment constructor, so it is null for every wrapping kind and
        /// RenderFragment must not be called on one.
        /// </summary>
        private readonly Func<IList<string>, string> _fragment;
        /// <summary>
        /// Optional and fragment-only; a wrapping kind has no way to receive one, so NeedsGuard is
        /// false for all of them.
        /// </summary>
        private readonly Func<IList<string>, string> _guard;

        /// <summary>
        /// Chosen by the compiler whenever the last lambda takes one parameter, as in a =&gt;
        /// "Trim()".
        /// </summary>
        private CustomFormatTransformKind(
            string name,
            string displayName,
            IList<string> argumentNames,
            Func<IList<string>, string> fragment,
            Func<IList<string>, string> guard = null)
        {
            Name = name;
            DisplayName = displayName;
            ArgumentNames = argumentNames;
            _fragment = fragment;
            _guard = guard;
        }

        /// <summary>
        /// Chosen when the lambda takes two parameters, (inner, a), which is how the wrapping kinds
        /// below select this overload.
        /// </summary>
        private CustomFormatTransformKind(
            string name,
            string displayName,
            IList<string> argumentNames,
            Func<string, IList<string>, string> wrap)
        {
            Name = name;
            DisplayName = displayName;
            ArgumentNames = argumentNames;
            _wrap = wrap;
        }

        /// <summary>
        ///     Stable identity used to recover the kind by name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        ///     What the user picks and reads.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        ///     The arguments this transform takes, in order.
        /// </summary>
        public IList<string> ArgumentNames { get; }

        /// <summary>
        ///     True for the transforms whose result can be shorter than asking for it implies.
        /// </summary>
        public bool NeedsGuard => _guard != null;

        /// <summary>
        ///     True for the transforms that are genuinely surrounding and so read
        ///     <c>outer(inner(value))</c>. False for the Substring/Remove/Insert family, which are
        ///     edits on the value rather than things wrapped around it.
        /// </summary>
        public bool WrapsExpression => _wrap != null;

        /// <summary>
        ///     The length check that keeps a guarded transform in range. Returns null when the kind
        ///     never needs one.
        /// </summary>
        public string RenderGuard(IList<string> arguments)
        {
            // A null argument list is replaced by an empty one, so the guard sees every argument
            // as empty text and every number as 0.
            return _guard?.Invoke(arguments ?? new string[0]);
        }

        /// <summary>
        ///     The transform rendered as a call on the value, for a fragment kind.
        /// </summary>
        public string RenderFragment(IList<string> arguments)
        {
            // For example, SubstringRange with arguments "2" and "3" returns "Substring(2,3)".
            return _fragment(arguments ?? new string[0]);
        }

        /// <summary>
        ///     Wraps already-rendered <paramref name="inner" /> in this transform. Only meaningful
        ///     for <see cref="WrapsExpression" />; for a fragment kind there is nothing to wrap and
        ///     this returns null rather than guessing.
        /// </summary>
        public string RenderWrap(string inner, IList<string> arguments)
        {
            // Null for fragment kinds because _wrap is null there, so callers can tell the two
            // families apart by the result.
            return _wrap?.Invoke(inner, arguments ?? new string[0]);
        }

        public static CustomFormatTransformKind FromName(string name)
        {
            // Matching is ordinal and case-sensitive against Name, not DisplayName; a null or
            // unknown name yields null. All is a property, so it reads the static fields after
            // they are initialised.
            return All.FirstOrDefault(k => string.Equals(k.Name, name, StringComparison.Ordinal));
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// An index past the end of the list reads as empty text, so a transform built with too few
        /// arguments still renders.
        /// </summary>
        private static string Arg(IList<string> a, int i)
        {
            return a != null && i < a.Count ? a[i] : string.Empty;
        }

        private static int Int(IList<string> a, int i)
        {
            // NumberStyles.Integer accepts surrounding whitespace and a leading sign; anything
            // else, including empty text or a decimal such as "2.5", becomes 0.
            return int.TryParse(Arg(a, i), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;
        }

        private static string Num(IList<string> a, int i)
        {
            // Re-rendering the parsed number normalises the text, so "007" becomes "7" and "abc"
            // becomes "0".
            return Int(a, i).ToString(CultureInfo.InvariantCulture);
        }

        private static string Quoted(IList<string> a, int i)
        {
            // Backslashes are doubled before quotes are escaped; in the other order the backslash
            // added before each quote would itself be doubled. For example, a"b renders as "a\"b".
            return "\"" + Arg(a, i).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Char(IList<string> a, int i)
        {
            var raw = Arg(a, i);
            // An empty argument falls back to a space, so PadLeft with no character pads with
            // spaces; only the first character of longer text is used.
            var c = raw.Length > 0 ? raw[0] : ' ';
            // A single quote or backslash is escaped: ' renders as '\'' and \ as '\\'.
            return "'" + (c == '\'' || c == '\\' ? "\\" + c : c.ToString()) + "'";
        }

        /// <summary>
        /// With Start "3" this renders Substring(3) guarded by Length &gt; 3; the guard is strict.
        /// </summary>
        public static readonly CustomFormatTransformKind Substring = new CustomFormatTransformKind(
            "Substring",
            "Skip the first N characters",
            new[] { "Start" },
            a => "Substring(" + Num(a, 0) + ")",
            guard: a => "Length > " + Num(a, 0));

        /// <summary>
        /// The guard adds the two integers before rendering, so Start 2 and Length 3 give Length
        /// &gt;= 5.
        /// </summary>
        public static readonly CustomFormatTransformKind SubstringRange = new CustomFormatTransformKind(
            "SubstringRange",
            "Take N characters from a position",
            new[] { "Start", "Length" },
            a => "Substring(" + Num(a, 0) + "," + Num(a, 1) + ")",
            guard: a => "Length >= " + (Int(a, 0) + Int(a, 1)));

        /// <summary>
        /// Remove(N) keeps the first N characters, so the value needs at least N of them.
        /// </summary>
        public static readonly CustomFormatTransformKind Remove = new CustomFormatTransformKind(
            "Remove",
            "Keep only the first N characters",
            new[] { "Start" },
            a => "Remove(" + Num(a, 0) + ")",
            guard: a => "Length >= " + Num(a, 0));

        /// <summary>
        /// Start 1 and Count 4 render Remove(1,4) with the guard Length &gt;= 5.
        /// </summary>
        public static readonly CustomFormatTransformKind RemoveRange = new CustomFormatTransformKind(
            "RemoveRange",
            "Delete N characters from a position",
            new[] { "Start", "Count" },
            a => "Remove(" + Num(a, 0) + "," + Num(a, 1) + ")",
            guard: a => "Length >= " + (Int(a, 0) + Int(a, 1)));

        /// <summary>
        /// Position 2 and Text x render Insert(2, "x"); the text goes through Quoted, so quotes in
        /// it are escaped.
        /// </summary>
        public static readonly CustomFormatTransformKind Insert = new CustomFormatTransformKind(
            "Insert",
            "Insert text at a position",
            new[] { "Position", "Text" },
            a => "Insert(" + Num(a, 0) + ", " + Quoted(a, 1) + ")",
            guard: a => "Length >= " + Num(a, 0));

        /// <summary>
        /// Separator "-" and Index "1" render Split('-')[1], guarded by Split('-').Length &gt; 1 so
        /// the index exists.
        /// </summary>
        public static readonly CustomFormatTransformKind SplitTake = new CustomFormatTransformKind(
            "SplitTake",
            "Split on a character and take one part",
            new[] { "Separator", "Index" },
            a => "Split(" + Char(a, 0) + ")[" + Num(a, 1) + "]",
            guard: a => "Split(" + Char(a, 0) + ").Length > " + Num(a, 1));

        /// <summary>
        /// Width 8 and Character 0 render PadLeft(8, '0'); there is no guard.
        /// </summary>
        public static readonly CustomFormatTransformKind PadLeft = new CustomFormatTransformKind(
            "PadLeft",
            "Pad on the left to a width",
            new[] { "Width", "Character" },
            a => "PadLeft(" + Num(a, 0) + ", " + Char(a, 1) + ")");

        public static readonly CustomFormatTransformKind PadRight = new CustomFormatTransformKind(
            "PadRight",
            "Pad on the right to a width",
            new[] { "Width", "Character" },
            a => "PadRight(" + Num(a, 0) + ", " + Char(a, 1) + ")");

        /// <summary>
        /// Both the search text and the replacement are quoted, so an empty Find renders as "".
        /// </summary>
        public static readonly CustomFormatTransformKind Replace = new CustomFormatTransformKind(
            "Replace",
            "Replace text",
            new[] { "Find", "Replace with" },
            a => "Replace(" + Quoted(a, 0) + ", " + Quoted(a, 1) + ")");

        /// <summary>
        /// Kinds with no arguments get an empty name list, so switching a transform to one of them
        /// clears its Arguments.
        /// </summary>
        public static readonly CustomFormatTransformKind Trim = new CustomFormatTransformKind(
            "Trim",
            "Remove leading and trailing spaces",
            new string[0],
            a => "Trim()");

        public static readonly CustomFormatTransformKind TrimStart = new CustomFormatTransformKind(
            "TrimStart",
            "Remove leading spaces",
            new string[0],
            a => "TrimStart()");

        public static readonly CustomFormatTransformKind TrimEnd = new CustomFormatTransformKind(
            "TrimEnd",
            "Remove trailing spaces",
            new string[0],
            a => "TrimEnd()");

        public static readonly CustomFormatTransformKind ToUpper = new CustomFormatTransformKind(
            "ToUpper",
            "Upper case",
            new string[0],
            a => "ToUpper()");

        public static readonly CustomFormatTransformKind ToLower = new CustomFormatTransformKind(
            "ToLower",
            "Lower case",
            new string[0],
            a => "ToLower()");

        /// <summary>
        /// Unlike the other wrapping kinds the result is not parenthesised: inner X and text "-A"
        /// give X + "-A".
        /// </summary>
        public static readonly CustomFormatTransformKind Concat = new CustomFormatTransformKind(
            "Concat",
            "Add text to the end",
            new[] { "Text" },
            (inner, a) => inner + " + " + Quoted(a, 0));

        /// <summary>
        /// Fallback N/A around inner X renders np(X, "N/A").
        /// </summary>
        public static readonly CustomFormatTransformKind NullDefault = new CustomFormatTransformKind(
            "NullDefault",
            "Use a fallback when empty",
            new[] { "Fallback" },
            (inner, a) => "np(" + inner + ", " + Quoted(a, 0) + ")");

        /// <summary>
        /// Wrapped in parentheses so the result stays one operand when a further transform wraps
        /// it.
        /// </summary>
        public static readonly CustomFormatTransformKind DateOnly = new CustomFormatTransformKind(
            "DateOnly",
            "Date only",
            new string[0],
            (inner, a) => "(DynamicLinqExtensions.DateOnly(" + inner + "))");

        public static readonly CustomFormatTransformKind TimeOnly = new CustomFormatTransformKind(
            "TimeOnly",
            "Time only",
            new string[0],
            (inner, a) => "(DynamicLinqExtensions.TimeOnly(" + inner + "))");

        /// <summary>
        /// The pattern is quoted, so Pattern yyyy-MM-dd renders DynamicLinqExtensions.Date(X,
        /// "yyyy-MM-dd") in parentheses.
        /// </summary>
        public static readonly CustomFormatTransformKind DateFormat = new CustomFormatTransformKind(
            "DateFormat",
            "Date in a chosen format",
            new[] { "Pattern" },
            (inner, a) => "(DynamicLinqExtensions.Date(" + inner + ", " + Quoted(a, 0) + "))");

        /// <summary>
        /// Decimals goes through Num, so an unparseable entry rounds to 0 places.
        /// </summary>
        public static readonly CustomFormatTransformKind RoundTo = new CustomFormatTransformKind(
            "RoundTo",
            "Round to N decimal places",
            new[] { "Decimals" },
            (inner, a) => "(DynamicLinqExtensions.Round(" + inner + ", " + Num(a, 0) + "))");

        public static readonly CustomFormatTransformKind WordWrapLine = new CustomFormatTransformKind(
            "WordWrapLine",
            "Word-wrap, take one line",
            new[] { "Width", "Line" },
            (inner, a) => "(DynamicLinqExtensions.WordWrapLine(" + inner + ", " + Num(a, 0) + ", " + Num(a, 1) + "))");
    }
}
