/*
 * Agent kinds a license can cover, numbered 0 to 6 in declaration order.
 */
namespace Torrimex.Client.Model.Enums;

public enum LicenseAgentType
{
    Handheld,
    FileIntegrationService,
    CustomClient,
    Portal,
    TelemetryAgent,
    SyncAgent,
    PosReader
}
