/*
 * Declares no members of its own beyond a parameterless constructor, so its shape is whatever
 * SqLiteDbEntity defines.
 */
using Melvetor.Squid.Contract.Model;

namespace Torrimex.Client.Model.Orders
{
    public class CachedProcessingOrders : SqLiteDbEntity
    {
        public CachedProcessingOrders() { }
    }
}
