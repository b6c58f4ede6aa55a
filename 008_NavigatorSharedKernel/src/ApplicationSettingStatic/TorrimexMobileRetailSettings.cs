/*
 * Declares a settings tree for a mobile retail application. The root type only holds four settings
 * sections as get/set properties. A separate attribute, allowed on properties only, tags a
 * property with a group name. No property is given a value here, so each section is null until it
 * is assigned.
 */
using System;

namespace Navigator.SharedKernel.ApplicationSettingStatic
{
    [AttributeUsage(validOn: AttributeTargets.Property)]
    public class GroupAttribute : Attribute
    {
        public string Name { get; set; }
        public GroupAttribute(string name)
        {
            this.Name = name;
        }
    }

    public class TorrimexMobileRetailSettings : ISetting
    {
        public TorrimexMobileRetailApplicationSettings ApplicationSettings { get; set; }
        public TorrimexMobileRetailStocktakeSettings StocktakeSettings { get; set; }
        public TorrimexMobileRetailOrderSettings OrderSettings { get; set; }
        public TorrimexMobileRetailFastTagSettings FastTagSettings { get; set; }
    }

    public class TorrimexMobileRetailApplicationSettings : ISetting
    {
        [Lookup(LookupOption.Places)]
        public Lockable<Guid?> DefaultPlaceId { get; set; }
        public Lockable<bool> AutoLogin { get; set; }
    }
}
