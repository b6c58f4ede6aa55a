using System;

namespace Torrimex.Print.Wpf.Ioc
{
    /// <summary>
    /// One hit of an ITorrimexSearchRepo search.
    /// </summary>
    public class SearchResult
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
