/*
 * Collects error messages per order id from a load; the load succeeds only when no error has been
 * recorded. Instances come only from the two static factories, since the constructor is private.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Processors.Orders
{
    public class OrderLoadResult
    {
        public Dictionary<Guid, string> Errors { get; set; } = new Dictionary<Guid, string>();

        public bool Success => !Errors.Any(); 

        private OrderLoadResult() { }

        public static OrderLoadResult Succes()
        {
            return new OrderLoadResult();
        }

        public static OrderLoadResult Error(Guid id, string message)
        {
            var result = new OrderLoadResult();
            result.AddError(id, message);
            return result;
        }

        public void AddError(Guid id, string message)
        {
            // A repeated id keeps its first message, and the guard stops Dictionary.Add from
            // throwing on a duplicate key.
            if (!Errors.ContainsKey(id))
            {
                Errors.Add(id, message);
            }
        }
    }
}
