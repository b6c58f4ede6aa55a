/*
 * Knowledge base topics grouped by application, each with a display label in its Description
 * attribute. The groups start at 0, 100, 200 and 300, so values in one group share a hundreds
 * digit; for example, 202 is in the order station group.
 */
using System.ComponentModel;

namespace Torrimex.Client.Model.Dto.KnowledgeBase;

public enum KnowledgeBaseTopic
{
    #region CoreApp
    /// <summary>
    /// None is 0 and is labelled Generic. The other core topics follow implicitly as 1 to 8.
    /// </summary>
    [Description("Generic")]
    None = 0,
    [Description("Items")]
    CoreApp_Items,
    [Description("Places")]
    CoreApp_Places,
    [Description("Persons")]
    CoreApp_Persons,
    [Description("Orders")]
    CoreApp_Orders,
    [Description("Inventory")]
    CoreApp_Inventory,
    [Description("SKU's")]
    CoreApp_Skus,
    [Description("Collections")]
    CoreApp_Collections,
    [Description("Geiger")]
    CoreApp_Geiger,
    #endregion

    #region RetailApp
    /// <summary>
    /// Explicit values from 100 keep this block apart from the implicitly numbered core topics.
    /// Labels are not unique across the enum: General appears in three groups, so a label alone
    /// does not identify a member.
    /// </summary>
    [Description("General")]
    RetailApp_Generic = 100,
    [Description("Stocktake")]
    RetailApp_Stocktakes = 101,
    [Description("Geiger Search")]
    RetailApp_GeigerSearch = 102,
    [Description("FastTag")]
    RetailApp_FastTag = 103,
    [Description("Order")]
    RetailApp_Orders = 104,
    #endregion

    #region OrderStationApp
    [Description("General")]
    OrderStationApp_Generic = 200,
    [Description("Create an Order")]
    OrderStationApp_Create = 201,
    [Description("Allocate an Order")]
    OrderStationApp_Allocate = 202,
    [Description("Dispatch an Order")]
    OrderStationApp_Dispatch = 203,
    [Description("Receive an Order")]
    OrderStationApp_Receive = 204,

    #endregion

    #region PrintApp
    [Description("General")]
    PrintApp_Generic = 300,
    [Description("Printer Setup")]
    PrintApp_PrinterSetup = 301,
    [Description("Printing Tag for SKU's")]
    PrintApp_PrintingSkus = 302,
    [Description("Printing Tags for Items")]
    PrintApp_PrintingItems = 303,
    [Description("Printing Tags for an Order")]
    PrintApp_PrintingOrder = 304,
    [Description("Printer Setup")]
    PrintApp_PrinterSetp = 305
    #endregion
}
