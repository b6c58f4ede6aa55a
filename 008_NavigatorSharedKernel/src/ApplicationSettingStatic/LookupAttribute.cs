/*
 * Defines an attribute for properties only, which tags a setting with the LookupOption kind it
 * refers to, such as Places.
 */
using System;

namespace Navigator.SharedKernel.ApplicationSettingStatic
{
    [AttributeUsageAttribute(AttributeTargets.Property)]
    public class LookupAttribute : Attribute
    {
        public LookupOption Option { get; set; }

        public LookupAttribute(LookupOption option)
        {
            Option = option;
        }
    }
}
