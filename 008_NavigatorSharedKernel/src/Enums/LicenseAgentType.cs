namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Licensed agent kinds; 0 to 6 as in the client model's copy, ApiAccess after them.
    /// </summary>
    public enum LicenseAgentType
    {
        Handheld,
        FileIntegrationService,
        CustomClient,
        Portal,
        TelemetryAgent,
        SyncAgent,
        PosReader,
        ApiAccess
    }
}
