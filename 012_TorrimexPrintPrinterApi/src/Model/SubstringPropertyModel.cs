/*
 * Holds one template substring value as bindable text and converts it for output. GetTorrimexValue
 * rewrites date-typed values as UTC text ending in z. GetTypedValue converts the text to the type
 * of a target property through a static converter table. On a parse or conversion failure, both
 * log the error and return the raw text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Extensions;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.PrinterApi.Model;

public class SubstringPropertyModel : TorrimexBindableModelBase
{
    private string _subStringName;
    private string _value;

    public string Name { get; set; }

    public string SubStringName
    {
        get { return _subStringName; }
        set
        {
            // Null stays null, and any other name is normalised through AsSubstringName.
            _subStringName = value?.AsSubstringName();
        }
    }

    public TemplateDataTypes? DataType { get; set; }

    public string Value {
        get => _value;
        set
        {
            // Assigning an equal string raises no change notification.
            if (value == _value)
                return;

            _value = value;
            NotifyPropertyChanged(nameof(Value));
        }
    }
    public bool IsUsed { get; set; }

    public bool IsSkuLevelExtendedProperty { get; set; }

    /// <summary>
    /// A new id is made for each instance, but Clone copies it, so a clone shares its source's id.
    /// </summary>
    public Guid EpId { get; set; } = Guid.NewGuid();

    private bool _isRequired;
    /// <summary>
    /// Unlike Value, this setter and the two below notify on every assignment, even when the value
    /// is unchanged.
    /// </summary>
    public bool IsRequired
    {
        get => _isRequired;
        set
        {
            _isRequired = value;
            NotifyPropertyChanged(nameof(IsRequired));
        }
    }

    private bool _isReadOnly;
    public bool IsReadOnly
    {
        get => _isReadOnly;
        set
        {
            _isReadOnly = value;
            NotifyPropertyChanged(nameof(IsReadOnly));
        }
    }

    private SubstringPropertyTypeOptions _substringPropertyType;

    public SubstringPropertyTypeOptions SubstringPropertyType
    {
        get => _substringPropertyType;
        set
        {
            _substringPropertyType = value;
            NotifyPropertyChanged(nameof(SubstringPropertyType));
        }
    }

    /// <summary>
    /// Copies every property, including EpId. SubStringName goes through its normalising setter
    /// again.
    /// </summary>
    public SubstringPropertyModel Clone()
    {
        return new SubstringPropertyModel
        {
            Name = Name,
            SubStringName = SubStringName,
            Value = Value,
            IsUsed = IsUsed,
            EpId = EpId,
            DataType = DataType,
            SubstringPropertyType = SubstringPropertyType,
            IsRequired = IsRequired,
            IsReadOnly = IsReadOnly,
            IsSkuLevelExtendedProperty = IsSkuLevelExtendedProperty
        };
    }

    /// <summary>
    /// Values whose DataType is not a date type, including a null DataType, are returned untouched.
    /// </summary>
    public string GetTorrimexValue(ILogService logService)
    {
        switch (DataType)
        {
            case TemplateDataTypes.Date: case TemplateDataTypes.DateTime: case TemplateDataTypes.DateAndTime: case TemplateDataTypes.DateTimeOffset:
                break;
            default:
                return _value;
        }

        string retVal;
        try
        {
            // Null or empty text is returned as it is, without parsing.
            if (string.IsNullOrEmpty(_value))
            {
                retVal = _value;
                return retVal;
            }

            // Text ending in z (either case) is parsed as local time, so it is turned back into UTC.
            if (_value.EndsWith("z", StringComparison.InvariantCultureIgnoreCase))
            {
                // A trailing Z matched by K, or accepted by the fallback parse, yields a
                // Local-kind time, so the conversion below moves it back to UTC before z is
                // appended.
                var dts = ParseDateTime(_value);

                var resultDts = (dts.Kind == DateTimeKind.Local ? dts.ToUniversalTime() : dts).ToString("yyyy-MM-ddTHH:mm:ss") + "z";
                retVal = resultDts;
                return retVal;
            }

            // Parsed text without a zone has Local kind from the exact formats (AssumeLocal). From
            // the fallback parse it has Unspecified kind.
            var dto = ParseDateTime(_value);

            // Unspecified times are treated as local, so a local 10:00 at offset +10:00 is written
            // as 00:00 with z.
            if (dto.Kind == DateTimeKind.Unspecified)
            {
                dto = DateTime.SpecifyKind(dto, DateTimeKind.Local);
                var localDateTime = dto.ToUniversalTime();

                var resultDto = localDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "z";
                retVal = resultDto;
            }
            else
            {
                // Local times are converted to UTC. Utc-kind times keep their clock value.
                var resultDto = dto.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss") + "z";
                retVal = resultDto;
            }
        }
        catch (Exception exc)
        {
            // Covers the ArgumentException from ParseDateTime. The failure is logged at ERROR and
            // the unparsed text is returned.
            logService.LogMessage($"Error parsing datetime '{_value}'", Melvetor.Squid.Contract.Enums.ErrorLevel.ERROR, exc);
            retVal = _value;
        }

        return retVal;
    }
    /// <summary>
    /// Recursively takes the first generic argument, so Nullable&lt;int&gt; resolves to int.
    /// </summary>
    private Type GetUnderlyingType(Type topLevelType)
    {
        if (topLevelType.IsGenericType)
        {
            return GetUnderlyingType(topLevelType.GetGenericArguments()[0]);
        }
        else
            return topLevelType;
    }
    public object GetTypedValue(PropertyInfo propInfo, ILogService logService)
    {
        var underlyingType = GetUnderlyingType(propInfo.PropertyType);
        // A string target matches the stored string directly, and a null _value never matches
        // here.
        if (underlyingType.IsInstanceOfType(_value))
        {
            return _value;
        }

        object retVal;

        // Target types missing from the table get the raw text back.
        if (@switch.ContainsKey(underlyingType))
        {
            try
            {
                // Convert treats a null _value as zero for numeric types, so an empty int property
                // receives 0.
                retVal = @switch[underlyingType](_value);
            }
            catch (Exception exc)
            {
                // Conversion failures are logged only at DEBUG level, and the raw text is returned
                // in place of a typed value.
                logService.LogMessage($"Error converting object {_value} to type {underlyingType}", Melvetor.Squid.Contract.Enums.ErrorLevel.DEBUG, exc);
                retVal = _value;
            }
        }
        else
            return _value;

        return retVal;
    }

    private DateTime ParseDateTime(string dtString)
    {
        // The exact formats are read with Australian day-month ordering, and they allow whitespace
        // anywhere.
        CultureInfo ci = new ("en-AU");

        var formats = new[]
        {
            "dd/MM/yyyy hh:mm:ss tt", "yyyy-MM-dd hh:mm:ss", "dd-MM-yyyy hh:mm:ss tt",
            "yyyy/MM/dd hh:mm:ss",  "yyyy-MM-ddTHH:mm:ss",
            "yyyy-MM-ddTHH:mm:ssK", "yyyy-MM-ddTHH:mm:sszzz"
        };
            
        // If none of the exact formats match, the general parse of the current culture is tried
        // next. If that also fails, the method throws.
        if (DateTime.TryParseExact(dtString,
                formats,
                ci,
                DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AssumeLocal,
                out var dt))
        {
            return dt;
        }
        else if (DateTime.TryParse(dtString, out dt))
        {
            return dt;
        }
        else
            throw new ArgumentException("Don't know how to parse... '" + dtString + "' to DateTime");
    }

    /// <summary>
    /// Shared by all instances and only read, it maps each supported target type to a converter.
    /// DateTimeOffset is built by casting the converted DateTime, so its offset follows that
    /// DateTime's Kind.
    /// </summary>
    private static Dictionary<Type, Func<object, object>> @switch = new Dictionary<Type, Func<object, object>>()
    {
        {typeof(string), inVal => Convert.ToString(inVal) },
        {typeof(Int32), inVal => Convert.ToInt32(inVal) },
        {typeof(Int64), inVal => Convert.ToInt64(inVal) },
        {typeof(double), inVal => Convert.ToDouble(inVal) },
        {typeof(decimal), inVal => Convert.ToDecimal(inVal) },
        {typeof(DateTime), inVal => Convert.ToDateTime(inVal) },
        {typeof(DateTimeOffset), inVal => (DateTimeOffset)Convert.ToDateTime(inVal) }
    };
}
