/*
 * Lists the three actions available from the order list view.
 */
namespace Torrimex.Print.Wpf.ViewModels
{
    public enum OrderListViewActionType
    {
        PrintOrderTags,

        PrintOrderTagsAndCreateItems,

        ExportOrderTags
    }
}
