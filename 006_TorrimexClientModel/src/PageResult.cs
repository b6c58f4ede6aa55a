using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Torrimex.Client.Model.Dto.Items;

// ReSharper disable once CheckNamespace
namespace Torrimex.Client.Model
{
    /// <summary>
    /// Represents one page of a cursor-based enumerable response.
    /// </summary>
    [DataContract]
    public class PageResult
    {
        /// <summary>
        /// The URL to retrieve the next page of results (if any).
        /// </summary>
        [DataMember]
        public System.Uri NextPageLink { get; private set; }
        /// <summary>
        /// Backing field so the setter can reject negative counts while still allowing null for an
        /// unknown count.
        /// </summary>
        private Int64? _count;

        /// <summary>
        /// The approximate number of items in the enumeration.
        /// </summary>
        [DataMember]
        public Int64? Count
        {
            get { return _count; }
            private set
            {
                // Null is accepted; only a value below zero throws.
                if (value.HasValue && value.Value < 0)
                    throw new ArgumentOutOfRangeException("value", value.Value,"ArgumentMustBeGreaterThanOrEqualTo: 0");
                else
                    _count = value;
            }
        }

        protected PageResult(System.Uri nextPageLink, Int64? count)
        {
            NextPageLink = nextPageLink;
            Count = count;
        }

        public PageResult() {}
    }

    /// <summary>
    /// The result of a cursor-based enumerable response containing a collection of T.
    /// </summary>
    /// <typeparam name="T">The type of item in the collection.</typeparam>
    [JsonObject]
    [DataContract]
    public class PageResult<T> : PageResult, IEnumerable<T>
    {
        /// <summary>
        /// The collection of results in this page.
        /// </summary>
        [DataMember]
        public IEnumerable<T> Items { get; private set; }

        /// <summary>
        /// Parameterless constructor for deserialisation; it starts with an empty list so
        /// enumeration never meets a null Items.
        /// </summary>
        public PageResult() : base()
        {
            Items = new List<T>();
        }

        public PageResult(IEnumerable<T> items, System.Uri nextPageLink, Int64? count) : base(nextPageLink, count)
        {
            // Null items are refused here, so every instance built through this constructor
            // enumerates without a null check.
            if (items == null)
                throw new ArgumentNullException("data");

            Items = items;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        /// <summary>
        /// Each element is cast from ItemSummaryDto to T when the result is enumerated, not during
        /// conversion, so a T that does not match the elements fails later, during enumeration.
        /// </summary>
        public static explicit operator PageResult<T>(PageResult<ItemSummaryDto> v)
        {
            return new PageResult<T>((IEnumerable<T>)v.Items, v.NextPageLink, v.Count);
        }
    }
}
