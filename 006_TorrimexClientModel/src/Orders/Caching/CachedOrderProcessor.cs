using System;
using Melvetor.Squid.Contract.Model;
using SQLiteNetExtensions.Attributes;

namespace Torrimex.Client.Model.Orders.Caching
{
    /// <summary>
    /// A cached order processor row: the order it processes and the group it belongs to.
    /// </summary>
    public class CachedOrderProcessor : SqLiteDbEntity
    {
        public Guid OrderId { get; set; }
        [ForeignKey(typeof(CachedOrderProcessorGroup))]
        public int GroupId { get; set; }
    }
}
