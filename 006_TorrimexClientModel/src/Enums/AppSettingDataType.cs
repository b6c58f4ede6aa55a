/*
 * Kinds of value an application setting can hold: primitives, options, or place or person ids.
 */
namespace Torrimex.Client.Model.Enums;

public enum AppSettingDataType
{
    String,
    Boolean,
    Double,
    Int,
    Options,
    PlaceId,
    PersonId
}
