using System.ComponentModel;

namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Where an event came from. Same names and numbers as Torrimex.Client.Model.Enums.SourceType,
    /// so casts between the two agree; new sources go at the end.
    /// </summary>
    public enum SourceType
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        None,
        User,
        Inventory,
        CycleCount,
        FileImport,
        Order,
        OrderAllocate,
        ManualAllocate,
        OrderDispatch,
        OrderReceipt,
        ManualReceipt,
        OrderCancelled,
        OrderComplete,
        EventMonitor,
        ServiceRecord,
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
