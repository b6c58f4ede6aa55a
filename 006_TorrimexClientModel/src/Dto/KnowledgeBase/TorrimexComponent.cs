/*
 * Applications and services of the product. Each has a display name in its Description attribute,
 * and the implicit values run from 0 to 7 in declaration order.
 */
using System.ComponentModel;

namespace Torrimex.Client.Model.Dto.KnowledgeBase;

/// <summary>
/// Extendable with [Description] attribute
/// </summary>
public enum TorrimexComponent
{
    /// <summary>
    /// Adding members at the end keeps the existing numbers. Inserting one earlier shifts every
    /// later value.
    /// </summary>
    [Description("Torrimex HH Application")]
    CoreApp,
    [Description("Torrimex Website")]
    CoreWeb,
    [Description("Retail HH Application")]
    RetailApp,
    [Description("Retail Website")]
    RetailWeb,
    [Description("Order Station Application")]
    OrderStationApp,
    [Description("Torrimex Print Application")]
    PrintApp,
    [Description("Torrimex Integration Service")]
    IntegrationService,
    [Description("Bulk Image Uploader")]
    BulkImageUploader,
}
