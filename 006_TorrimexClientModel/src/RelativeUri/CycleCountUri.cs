/*
 * Holds relative route strings for the cycle count service; AddCycleCount maps to the
 * CreateCycleCount action, and GetCycleCount appends the Guid as a path segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class CycleCountUri
    {
        public static string ServiceName => "Api/CycleCounts";

        public static string GetCycleCounts => "GetFilteredCycleCounts";

        public static string AddCycleCount => "CreateCycleCount";

        public static string ResolveCycleCount => "ResolveCycleCount";

        public static string GetCycleCount(Guid id) => $"GetCycleCount/{id}";
    }
}
