/*
 * Collects relative route strings for the configuration service under ServiceName. Fixed members
 * name actions that read or write configurations and customisations and that list or add event
 * subscriptions, and two methods append an event subscription's Guid as a path segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class ConfigurationUri
    {
        public static string ServiceName => "Api/Configurations";

        public static string GetConfigurations => "GetConfigurations";

        public static string GetCustomisations => "GetCustomisations";

        public static string GetFilteredEventSubscriptions => "GetFilteredEventSubscriptions";

        public static string GetUserEventSubscriptions => "GetUserEventSubscriptions";

        public static string GetAgentEventSubscriptions => "GetAgentEventSubscriptions";

        public static string AddEventSubscription => "AddEventSubscription";

        public static string SetConfigurations => "SetConfigurations";

        public static string SetCustomisations => "SetCustomisations";

        /// <summary>
        /// Interpolating a Guid uses its default hyphenated form, so the result is
        /// "GetEventSubscription/" followed by 36 characters of hex digits and hyphens.
        /// </summary>
        public static string GetEventSubscription(Guid id) => $"GetEventSubscription/{id}";

        public static string DeleteEventSubscription(Guid id) => $"DeleteEventSubscription/{id}";
    }
}
