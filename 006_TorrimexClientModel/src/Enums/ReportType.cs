namespace Torrimex.Client.Model.Enums;

/// <summary>
/// Represents the different types of Reports available on the Portal Server
/// </summary>
public enum ReportType
{
    /// <summary>
    /// The explicit numbers run 1 to 21 with no 0. ItemsReport (11) is a separate report from Items
    /// (1).
    /// </summary>
    Items = 1,

    Places = 2,

    Persons = 3,

    Collections = 4,

    ItemMovementHistory = 5,

    ItemStateHistory = 6,

    StockSummary = 7,

    Inventories = 8,

    CycleCounts = 9,

    BasicOrders = 10,

    ItemsReport = 11,

    Tasks = 12,

    ItemLastSeen = 13,

    Skus = 14,

    AdvancedOrders = 15,

    AdvancedItemStateHistory = 16,

    AdvancedItemMovementHistory = 17,

    BasicEventRecords = 18,

    AdvancedOrderLines = 19,

    AdvancedServiceRecords = 20,

    AdvancedServiceRecordItems = 21
}
