using Torrimex.Client.Model.Query;
using Torrimex.Print.PrinterApi.Enums;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    /// Bindable filter condition; every property setter raises a change notification only when the
    /// new value differs, so reassigning the same value never triggers a refresh of bound screens.
    /// </summary>
    public class QueryDefinition : TorrimexBindableModelBase
    {
        private string _fieldName;
        private QueryDefinitionDataType _dataType;
        private ComparisonOperator _comparisonOperator;
        private QueryLogicalOperator _logicalOperator;
        private bool _includeIfEmpty;
        private string _value;
        private bool _valueRequired;
        #region Properties
        /// <summary>
        /// The name of the sql field in the query.
        /// </summary>
        public string FieldName
        {
            get
            {
                return _fieldName;
            }

            set
            {
                // Strings compare by value here, so setting an equal string is ignored; null and
                // empty string count as different values and both raise a notification.
                if (_fieldName != value)
                {
                    _fieldName = value;
                    NotifyPropertyChanged(nameof(FieldName));
                }
            }
        }
        /// <summary>
        /// The data type for the comparison field in the query.
        /// This will allow us to pass the correct value as string to query manager.
        /// </summary>
        public QueryDefinitionDataType DataType
        {
            get
            {
                return _dataType;
            }

            set
            {
                if (_dataType != value)
                {
                    _dataType = value;
                    NotifyPropertyChanged(nameof(DataType));
                }
            }
        }
        /// <summary>
        /// The comparison value for the query eg: equals, like, greater than.
        /// </summary>
        public ComparisonOperator ComparisonOperator
        {
            get
            {
                return _comparisonOperator;
            }

            set
            {
                if (_comparisonOperator != value)
                {
                    _comparisonOperator = value;
                    NotifyPropertyChanged(nameof(ComparisonOperator));
                }
            }
        }
        /// <summary>
        /// The logical operator for the query eg: AND, OR.
        /// </summary>
        public QueryLogicalOperator LogicalOperator
        {
            get
            {
                return _logicalOperator;
            }

            set
            {
                if (_logicalOperator != value)
                {
                    _logicalOperator = value;
                    NotifyPropertyChanged(nameof(LogicalOperator));
                }
            }
        }
        /// <summary>
        /// If true this query parameter will be included if its value is null or empty.
        /// </summary>
        public bool IncludeIfEmpty
        {
            get
            {
                return _includeIfEmpty;
            }

            set
            {
                // Only an actual change is reported, which keeps two-way bindings from looping
                // when a control writes back the value it just read.
                if (_includeIfEmpty != value)
                {
                    _includeIfEmpty = value;
                    NotifyPropertyChanged(nameof(IncludeIfEmpty));
                }
            }
        }
        /// <summary>
        /// The value the database column must have to return a result.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                if (_value != value)
                {
                    _value = value;
                    NotifyPropertyChanged(nameof(Value));
                }
            }
        }
        /// <summary>
        /// If true, the request expects a 'value' parameter which will be used to filter the results.
        /// </summary>
        public bool ValueRequired
        {
            get
            {
                return _valueRequired;
            }

            set
            {
                if (_valueRequired != value)
                {
                    _valueRequired = value;
                    NotifyPropertyChanged(nameof(ValueRequired));
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns a definition with every field at its default: null field name and value, both
        /// flags false, and each enum at its zero value.
        /// </summary>
        public static QueryDefinition NewItemQueryDefinition()
        {
            return new QueryDefinition();
        }

        /// <summary>
        /// Creates a copy of the query definition.
        /// </summary>
        public QueryDefinition Clone()
        {
            // Copies through the public setters, but the new object has no listeners yet, so the
            // notifications raised during the copy reach nobody.
            return new QueryDefinition()
            {
                FieldName = FieldName,
                DataType = DataType,
                ComparisonOperator = ComparisonOperator,
                LogicalOperator = LogicalOperator,
                IncludeIfEmpty = IncludeIfEmpty,
                Value = Value,
                ValueRequired = ValueRequired,
            };
        }
        #endregion
    }
}
