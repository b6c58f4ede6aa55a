/*
 * Portal rule kinds. FixedLocationEvent is set to 1 and the others follow implicitly up to
 * ToggleLocationRule at 16, so 0 names no rule.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum PortalRuleType
    {
        FixedLocationEvent = 1,
        ContinuousEvent,
        SensorEventRule,
        TagLocationRule,
        GpsLocationRule,
        AccessControl,
        AntennaDirectionRule,
        OnlineStatusOutputRule,
        ReadingLightOutputRule,
        InputOutputRule,
        OrInputOutputRule,
        AndInputOutputRule,
        TrackingRule,
        OperatingStatusOutputRule,
        TagProcessedOutputRule,
        ToggleLocationRule
    }
}
