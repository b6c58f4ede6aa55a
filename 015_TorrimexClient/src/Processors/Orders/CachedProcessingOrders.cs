/*
 * Declares an empty subclass of SqLiteDbEntity; every member is inherited.
 */
using Torrimex.Common.Processors.Orders.Models;
using Melvetor.Squid.Contract.Model;

namespace Torrimex.Client.Processors.Orders
{
    public class CachedProcessingOrders : SqLiteDbEntity
    {
    }
}
