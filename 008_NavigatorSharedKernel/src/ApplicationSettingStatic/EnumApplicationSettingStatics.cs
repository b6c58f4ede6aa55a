/*
 * Defines the option enums used by the settings sections and by LookupAttribute. Each enum starts
 * at 0, so a default value reads as Never, EveryTagRead, SingleScan, Items or Low.
 */
namespace Navigator.SharedKernel.ApplicationSettingStatic
{
    public enum TriStateOption
    {
        Never = 0,
        Prompt = 1,
        Always = 2
    }

    public enum BeepOn
    {
        EveryTagRead = 0,
        NewTagsOnly = 1,
        ExpectedTagsOnly = 2
    }

    public enum StockTakeScanMode
    {
        SingleScan = 0,
        MultipleScans = 1
    }

    public enum LookupOption
    {
        Items = 0,

        Places = 1,

        Persons = 2,

        Users = 3
    }

    public enum PowerLevel
    {
        Low = 0,

        High = 1
    }
}
