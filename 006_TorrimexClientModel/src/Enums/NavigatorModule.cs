/*
 * Modules a navigator can show, numbered implicitly from Item as 0 to ReferenceData as 36.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum NavigatorModule
    {
        Item,
        Place,
        Collection,
        Person,
        Template,
        Sku,
        SkuGroup,
        ExtendedProperty,
        User,
        Organisation,
        Tag,
        Role,
        Inventory,
        Reason,
        CycleCount,
        UserProfile,
        Order,
        Agent,
        Portal,
        FileImport,
        ReportPreference,
        NotificationGroup,
        ReportJob,
        FileImportTemplate,
        Task,
        Alert,
        PrintTemplate,
        Administration,
        Departments,
        EventSchedules,
        EventRecord,
        Customers,
        ServiceMaster,
        ServiceRecord,
        Management, 
        LabelTemplate,
        /// <summary>
        /// New modules go after this one; inserting one earlier would renumber every module that
        /// follows.
        /// </summary>
        ReferenceData
    }
}
