/*
 * Wraps one order SKU record for a bindable list and tracks how many tags have been printed for
 * it. It uses an allocation counter in the three allocation states, and a receive counter in the
 * receive states and Close. Update stores the record and state and resets both counters from the
 * record's allocated and received counts; the two-argument constructor calls it, and CountTagPrint
 * relies on the record being set. CountTagPrint adds to the counter for the current state, then
 * notifies IsActioned, whose getter recomputes from the same state whether the printed or recorded
 * count has reached the required count. GetExtPropValue turns one extended property value into
 * printable text.
 */
using Newtonsoft.Json;
using Torrimex.Client.Model.Dto.Orders;
using System.Linq;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Print.PrinterApi.Model
{
    public class ActionableReadOrderSkuDto : TorrimexBindableModelBase
    {
        private bool _isSelected;
        private bool _isActioned;
        /// <summary>
        /// Printed counts are doubles because a tag for the inner SKU adds a fraction; with
        /// InnerQuantity 4 each inner tag adds 0.25, so four of them count as one outer unit.
        /// </summary>
        private double _allocatedPrintedCount;
        private double _receivedPrintedCount;
        /// <summary>
        /// Only set from outside; Update and CountTagPrint leave it unchanged.
        /// </summary>
        private int _scheduledPrintedCount;

        /// <summary>
        /// JsonProperty lets Json.NET set this through its private setter when deserialising.
        /// </summary>
        [JsonProperty]
        public ReadOrderSkuDto SkuDto { get; private set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsActioned
        {
            // Derived on every read by GetActionedState, so raising the notification after a count
            // changes makes bindings pick up the new value.
            get => GetActionedState();
            set
            {
                _isActioned = value;
                NotifyPropertyChanged(nameof(IsActioned));
            }
        }
        public double AllocatePrintedCount
        {
            get => _allocatedPrintedCount;
            private set
            {
                _allocatedPrintedCount = value;
                NotifyPropertyChanged(nameof(AllocatePrintedCount));
            }
        }
        public double ReceivePrintedCount
        {
            get => _receivedPrintedCount;
            private set
            {
                _receivedPrintedCount = value;
                NotifyPropertyChanged(nameof(ReceivePrintedCount));
            }
        }
        /// <summary>
        /// These read straight from the record and have no setters, so Update raises their change
        /// notifications itself.
        /// </summary>
        public double AllocatedCount => SkuDto.AllocatedCount;
        public double ReceivedCount => SkuDto.ReceivedCount;

        public int ScheduledPrintedCount
        {
            get => _scheduledPrintedCount;
            set
            {
                _scheduledPrintedCount = value;
                NotifyPropertyChanged(nameof(ScheduledPrintedCount));
            }
        }
        /// <summary>
        /// Picks which counter CountTagPrint, GetTagPrintCount and GetActionedState use; a state
        /// outside the six handled cases uses neither.
        /// </summary>
        public OrderStateType _currentState { get; set; }
        /// <summary>
        /// Leaves SkuDto null and the state at its default until Update runs; IsActioned reads
        /// false while SkuDto is null.
        /// </summary>
        public ActionableReadOrderSkuDto()
        {
        }

        public ActionableReadOrderSkuDto(ReadOrderSkuDto dto, OrderStateType currentState)
        {
            Update(dto, currentState);
            IsActioned = false;
        }

        /// <summary>
        /// Either count reaching the requirement is enough: with RequiredCount 10 during
        /// allocation, 10 tags printed gives true even if AllocatedCount is 3, and AllocatedCount
        /// 10 gives true with no tags printed.
        /// </summary>
        private bool GetActionedState()
        {

            if (SkuDto == null)
            {
                return false;
            }

            switch (_currentState)
            {
                case OrderStateType.AllocationInProgress:
                case OrderStateType.AllocationReady:
                case OrderStateType.AwaitingAllocation:
                {
                    if (AllocatePrintedCount >= SkuDto.RequiredCount)
                    {
                        return true;
                    }
                    return SkuDto.AllocatedCount >= SkuDto.RequiredCount;
                }
                case OrderStateType.ReceiveInProgress:
                case OrderStateType.ReceiveReady:
                case OrderStateType.Close:
                {
                    if (ReceivePrintedCount >= SkuDto.RequiredCount)
                    {
                        return true;
                    }
                    return SkuDto.ReceivedCount >= SkuDto.RequiredCount;
                }
                default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Replacing the record resets both counters to its counts, dropping any tags counted since
        /// the last call; a null dto sets both to 0.
        /// </summary>
        public void Update(ReadOrderSkuDto dto, OrderStateType currentState)
        {
            _currentState = currentState;
            SkuDto = dto;

            AllocatePrintedCount = SkuDto?.AllocatedCount ?? 0;
            ReceivePrintedCount = SkuDto?.ReceivedCount ?? 0;
            NotifyPropertyChanged(nameof(AllocatedCount));
            NotifyPropertyChanged(nameof(ReceivedCount));
        }

        /// <summary>
        /// The SKU's own id is checked before its inner SKU's id; an id matching neither, or a
        /// state outside both groups, leaves the counts unchanged, but IsActioned is notified
        /// either way.
        /// </summary>
        public void CountTagPrint(System.Guid skuId)
        {
            switch (_currentState)
            {
                case OrderStateType.AllocationInProgress:
                case OrderStateType.AllocationReady:
                case OrderStateType.AwaitingAllocation:
                {
                    if (SkuDto.Id == skuId)
                    {
                        AllocatePrintedCount += 1;
                    }
                    else if (SkuDto.InnerSku.Id == skuId)
                    {
                        AllocatePrintedCount += 1 / (double)SkuDto.InnerQuantity;
                    } 
                    break;
                }
                case OrderStateType.ReceiveInProgress:
                case OrderStateType.ReceiveReady:
                case OrderStateType.Close:
                {
                    if (SkuDto.Id == skuId)
                    {
                        ReceivePrintedCount++;
                    }
                    else if (SkuDto.InnerSku.Id == skuId)
                    {
                        ReceivePrintedCount += (1 / (double)SkuDto.InnerQuantity);
                    }

                    break;
                }
            }
            NotifyPropertyChanged(nameof(IsActioned));
        }
        /// <summary>
        /// Returns the counter that CountTagPrint updates in the current state, or 0 in any other
        /// state.
        /// </summary>
        public double GetTagPrintCount()
        {
            switch (_currentState)
            {
                case OrderStateType.AllocationInProgress:
                case OrderStateType.AllocationReady:
                case OrderStateType.AwaitingAllocation:
                {
                    return this.AllocatePrintedCount;
                }
                case OrderStateType.ReceiveInProgress:
                case OrderStateType.ReceiveReady:
                case OrderStateType.Close:
                {
                    return this.ReceivePrintedCount;
                }
            }
            return 0;
        }

        /// <summary>
        /// A missing property id yields an empty string rather than null; a found property is
        /// returned with its value formatted by data type.
        /// </summary>
        public GetResult GetExtPropValue(System.Guid id)
        {
            GetResult getResult = new GetResult();

            var prop = SkuDto.ExtendedProperties.FirstOrDefault(p => p.Id == id);
            if (prop != null)
            {
                //if the extended property value is a date, convert it to local time
                switch (prop.DataType)
                {

                    case TemplateDataTypes.DateTime:
                    {
                        // AssumeUniversal treats a value with no offset as UTC; the parsed result
                        // is brought to local time and printed with day, month, year, 24-hour time
                        // and seconds. Unparseable values are passed through as stored.
                        if (System.DateTime.TryParse(prop.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out System.DateTime dateValue))
                        {
                            dateValue = dateValue.ToUniversalTime();
                                // Convert to UTC to ensure correct local time conversion
                            dateValue = dateValue.ToLocalTime();
                            getResult.PropertyValue = dateValue.ToString("dd-MM-yyyy HH:mm:ss");
                        }
                        else
                        {
                            getResult.PropertyValue = prop.Value;
                        }
                        break;
                    }

                    // Date and period types share the same parse, but the day is formatted from
                    // the UTC value, so the printed date is the stored UTC date rather than the
                    // local one.
                    case TemplateDataTypes.Date:
                    case TemplateDataTypes.Weekly:
                    case TemplateDataTypes.Monthly:
                    case TemplateDataTypes.Quarterly:
                    case TemplateDataTypes.Yearly:
                    {
                        if (System.DateTime.TryParse(prop.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out System.DateTime dateValue))
                        {
                            dateValue = dateValue.ToUniversalTime();
                                // Convert to UTC to ensure correct local time conversion
                            dateValue = dateValue.ToLocalTime();
                            getResult.PropertyValue = dateValue.ToUniversalTime().ToString("dd-MM-yyyy");
                        }
                        else
                        {
                            getResult.PropertyValue = prop.Value;
                        }
                        break;
                    }

                    // These types, like any unlisted type, are returned exactly as stored; the
                    // separate cases only group them.
                    case TemplateDataTypes.Text:
                    case TemplateDataTypes.Radio:
                    case TemplateDataTypes.Toggle:
                    {
                        getResult.PropertyValue = prop.Value;
                        break;
                    }
                    case TemplateDataTypes.Reference:
                    case TemplateDataTypes.MultiReference:
                    case TemplateDataTypes.TreeReference:
                    case TemplateDataTypes.TreeMultiReference:
                    {
                        getResult.PropertyValue = prop.Value;
                        break;
                    }
                    default:
                    {
                        getResult.PropertyValue = prop.Value;
                        break;
                    }
                }
                
                return getResult;

            }
            getResult.PropertyValue=string.Empty;
            return getResult;
        }
    }

    /// <summary>
    /// Carries the formatted text from GetExtPropValue.
    /// </summary>
    public class GetResult
    {
        public string PropertyValue { get; set; }
    }
}
