/*
 * Reads enums from JSON without failing on bad input. Null, blank, unknown or undefined values go
 * to Fallback instead of throwing. ReadJson chooses a path by token type and hands strings and
 * other tokens to Newtonsoft's string enum converter. Fallback returns the constructor's override
 * if one was given, otherwise null for a nullable target or the enum's zero value.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Torrimex.Client.Model.Conversion;

public class TolerantStringEnumConverter : StringEnumConverter
{
    /// <summary>
    /// Separates "no override" from an override that is itself null, which makes the fallback null.
    /// </summary>
    private readonly bool _hasOverride;
    private readonly object? _override;

    public TolerantStringEnumConverter() { }

    public TolerantStringEnumConverter(object defaultOverride)
    {
        _hasOverride = true;
        _override = defaultOverride;
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        Type enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
        bool isNullable = Nullable.GetUnderlyingType(objectType) is not null;

        switch (reader.TokenType)
        {
            case JsonToken.Null:
                return isNullable ? null : Fallback(enumType, isNullable);
            case JsonToken.String:
                var raw = reader.Value as string;
                if (string.IsNullOrWhiteSpace(raw))
                    return Fallback(enumType, isNullable);
                try
                {
                    return base.ReadJson(reader, objectType, existingValue, serializer);
                }
                catch
                {
                    return Fallback(enumType, isNullable);
                }
            case JsonToken.Integer:
                var numericValue = Convert.ToInt64(reader.Value);
                var candidate = Enum.ToObject(enumType, numericValue);
                // An integer must match a defined member: for an enum with values 0 to 3, the
                // number 7 gives the fallback instead of an undefined value.
                return Enum.IsDefined(enumType, candidate) ? candidate : Fallback(enumType, isNullable);
            default:
                try
                {
                    return base.ReadJson(reader, objectType, existingValue, serializer);
                }
                catch
                {
                    return Fallback(enumType, isNullable);
                }
        }
    }

    private object? Fallback(Type enumType, bool isNullable)
    {
        if (_hasOverride)
            return CoerceOverride(enumType);
        // Without an override, a non-nullable target gets its zero value, e.g. Created for
        // InventoryStateType.
        return isNullable ? null : Activator.CreateInstance(enumType);
    }

    private object? CoerceOverride(Type enumType)
    {
        if (_override is null)
            return null;
        if (_override.GetType() == enumType)
            return _override;
        // An override of another type, such as an int or a different enum, is converted by its
        // numeric value.
        return Enum.ToObject(enumType, Convert.ToInt64(_override));
    }
}
