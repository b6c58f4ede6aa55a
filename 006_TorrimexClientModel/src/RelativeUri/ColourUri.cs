/*
 * Holds relative route strings for the colour service: ServiceName is the base segment, each other
 * member names an action, and GetColour and DeleteColour append the colour's Guid as a path
 * segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class ColourUri
    {
        public static string ServiceName => "Api/Colours";

        public static string GetColours => "GetFilteredColours";

        public static string CreateColour => "CreateColour";

        public static string UpdateColour => "UpdateColour";

        public static string BulkUpsert => "BulkUpsert";

        public static string GetColour(Guid id) => $"GetColour/{id}";

        public static string DeleteColour(Guid id) => $"DeleteColour/{id}";
    }
}
