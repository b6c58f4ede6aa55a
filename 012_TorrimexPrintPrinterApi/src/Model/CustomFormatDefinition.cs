using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    ///     The structured form of a generic barcode line's <c>LiteralPattern</c>: an ordered
    ///     list of <see cref="CustomFormatPart" />s.
    /// </summary>
    public class CustomFormatDefinition : TorrimexBindableModelBase
    {
        /// <summary>
        /// Starts non-null, so a new definition, Empty() included, already has a list to add parts
        /// to.
        /// </summary>
        private ObservableCollection<CustomFormatPart> _parts = new ObservableCollection<CustomFormatPart>();
        private string _literalPattern;

        public CustomFormatDefinition()
        {
        }

        /// <summary>
        ///     The fully assembled format as the printer stores it.
        /// </summary>
        public string LiteralPattern
        {
            get => _literalPattern;
            set
            {
                // Raises the change notice on every set, even when the value is unchanged.
                _literalPattern = value;
                NotifyPropertyChanged(nameof(LiteralPattern));
            }
        }

        public ObservableCollection<CustomFormatPart> Parts
        {
            get => _parts;
            set
            {
                // Only Parts is announced. Handlers attached to the old collection's
                // CollectionChanged stay on that instance and see none of the new one's edits.
                _parts = value;
                NotifyPropertyChanged(nameof(Parts));
            }
        }

        /// <summary>
        ///     True when the loaded literal string did not decompile into a clean part list. See
        ///     <see cref="AdvancedReason" />.
        /// </summary>
        public bool IsAdvanced { get; set; }

        /// <summary>
        ///     The complete <c>LiteralPattern</c> as it was loaded.
        /// </summary>
        public string OriginalJson { get; set; }

        /// <summary>
        ///     Why the format is advanced.
        /// </summary>
        public string AdvancedReason { get; set; }

        /// <summary>
        ///     True when <see cref="Parts" /> is still a faithful rendering of the loaded string, so a
        ///     user may save over it.
        /// </summary>
        public bool AdvancedCanStillBeSaved { get; set; }

        /// <summary>
        ///     The empty definition a format starts from before it has been given a part.
        /// </summary>
        public static CustomFormatDefinition Empty()
        {
            // Parts starts empty, IsAdvanced false and OriginalJson null.
            return new CustomFormatDefinition { LiteralPattern = string.Empty };
        }
    }

    /// <summary>
    ///     One placed value in a custom format: a place to read from, optionally passed through a
    ///     chain of transforms.
    /// </summary>
    public class CustomFormatPart : TorrimexBindableModelBase
    {
        private ObservableCollection<CustomFormatTransform> _transforms = new ObservableCollection<CustomFormatTransform>();
        private CustomFormatPartSource _source;
        private string _selector;
        private string _constantValue;

        public CustomFormatPartSource Source
        {
            get => _source;
            set
            {
                _source = value;
                NotifyPropertyChanged(nameof(Source));
            }
        }

        /// <summary>
        ///     The PrintProperty name or claim-pair name the part reads.
        /// </summary>
        public string Selector
        {
            get => _selector;
            set
            {
                _selector = value;
                NotifyPropertyChanged(nameof(Selector));
            }
        }

        public string ConstantValue
        {
            get => _constantValue;
            set
            {
                _constantValue = value;
                NotifyPropertyChanged(nameof(ConstantValue));
            }
        }

        /// <summary>
        ///     Applied in order to this part's value before the parts are concatenated.
        /// </summary>
        public ObservableCollection<CustomFormatTransform> Transforms
        {
            get => _transforms;
            set
            {
                _transforms = value;
                NotifyPropertyChanged(nameof(Transforms));
            }
        }

        public static CustomFormatPart ForField(string selector)
        {
            // ConstantValue stays null for a field part; only Selector is set.
            return new CustomFormatPart { Source = CustomFormatPartSource.LabelField, Selector = selector };
        }

        public static CustomFormatPart ForConstant(string value)
        {
            // Selector stays null for a constant part; the text is carried in ConstantValue.
            return new CustomFormatPart { Source = CustomFormatPartSource.Constant, ConstantValue = value };
        }
    }

    /// <summary>
    ///     One argument of a transform: a name labelling it, such as "Index", and the text of its
    ///     value.
    /// </summary>
    public class CustomFormatTransformArgument : TorrimexBindableModelBase
    {
        private string _value;

        /// <summary>
        /// Has no change notice. The shown code sets it only when an argument is created.
        /// </summary>
        public string Name { get; set; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                NotifyPropertyChanged(nameof(Value));
            }
        }
    }

    /// <summary>
    ///     One transform applied to a part's value, carrying its <see cref="CustomFormatTransformKind" />.
    ///     Switching the kind rewrites <see cref="Arguments" /> to the new transform's names, keeping
    ///     any value typed at the same position, because a user changing <c>Substring</c> to
    ///     <c>SubstringRange</c> has not changed the <c>Start</c> they typed.
    /// </summary>
    public class CustomFormatTransform : TorrimexBindableModelBase
    {
        private CustomFormatTransformKind _kind;
        private bool _guarded;

        public CustomFormatTransformKind Kind
        {
            get => _kind;
            set
            {
                // Kinds are shared static instances compared by reference. Re-selecting the
                // current kind returns here and keeps both the typed arguments and the current
                // Guarded value.
                if (_kind == value)
                {
                    return;
                }

                _kind = value;
                // Arguments are rebuilt and Guarded is recomputed before Kind is announced, so a
                // listener reacting to Kind already sees the matching argument list.
                SyncArgumentsToKind();
                // Overwrites any Guarded value that was set directly.
                Guarded = _kind != null && _kind.NeedsGuard;

                NotifyPropertyChanged(nameof(Kind));
            }
        }

        private void SyncArgumentsToKind()
        {
            // A null kind takes no arguments, so every argument is dropped.
            var names = _kind != null ? _kind.ArgumentNames : new string[0];
            // Snapshot the typed values before the collection is replaced.
            var existing = Arguments.Select(a => a.Value).ToList();

            // Values carry over by position, not by name. Substring's Start "3" becomes
            // SubstringRange's Start with an empty Length, and switching back drops Length.
            // Switching Insert to Replace moves the Position text into Find.
            Arguments = new ObservableCollection<CustomFormatTransformArgument>(
                names.Select((name, i) => new CustomFormatTransformArgument
                    {
                        Name = name,
                        Value = i < existing.Count ? existing[i] : string.Empty
                    }));
        }

        private ObservableCollection<CustomFormatTransformArgument> _arguments =
            new ObservableCollection<CustomFormatTransformArgument>();

        public ObservableCollection<CustomFormatTransformArgument> Arguments
        {
            get => _arguments;
            set
            {
                _arguments = value;
                NotifyPropertyChanged(nameof(Arguments));
            }
        }

        /// <summary>
        ///     The argument values in declaration order, for
        ///     <see cref="CustomFormatTransformKind.RenderFragment" />.
        /// </summary>
        public IList<string> ArgumentValues => Arguments.Select(a => a.Value).ToList();

        /// <summary>
        ///     Set from the kind's <see cref="CustomFormatTransformKind.NeedsGuard" /> whenever the
        ///     kind changes.
        /// </summary>
        public bool Guarded
        {
            get => _guarded;
            set
            {
                // Can also be set directly. Nothing ties it back to Kind until Kind next changes.
                _guarded = value;
                NotifyPropertyChanged(nameof(Guarded));
            }
        }

        /// <summary>
        ///     Builds a transform of a kind with arguments supplied in declaration order. The
        ///     arguments are taken positionally rather than by name.
        /// </summary>
        public static CustomFormatTransform Create(CustomFormatTransformKind kind, params string[] arguments)
        {
            var values = arguments ?? new string[0];
            var names = kind != null ? kind.ArgumentNames : new string[0];

            // Kind is assigned first, and its setter builds empty arguments from the kind's names.
            // Arguments then replaces them with the supplied values, so the count follows the
            // caller, not the kind. One value given to SubstringRange yields only Start, and the
            // missing Length renders as 0.
            var transform = new CustomFormatTransform
            {
                Kind = kind,
                Arguments = new ObservableCollection<CustomFormatTransformArgument>(
                    values.Select((value, i) => new CustomFormatTransformArgument
                        {
                            Name = i < names.Count ? names[i] : $"Value {i + 1}",
                            Value = value
                        })),
                Guarded = kind != null && kind.NeedsGuard
            };

            return transform;
        }
    }
}
