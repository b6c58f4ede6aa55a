/*
 * Holds relative route strings for inventory settings: organisation-level get and set, place-level
 * set, and place-level get, which is the only route here that takes a Guid as a path segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class InventorySettingsUri
    {
        public static string ServiceName => "Api/InventorySettings";

        public static string GetOrganisationInventorySettings => "GetOrganisationInventorySettings";

        public static string SetOrganisationInventorySettings => "SetOrganisationInventorySettings";

        public static string SetPlaceInventorySettings => "SetPlaceInventorySettings";

        public static string GetPlaceInventorySettings(Guid id) => $"GetPlaceInventorySettings/{id}";
    }
}
