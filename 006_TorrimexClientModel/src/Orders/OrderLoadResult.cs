/*
 * Outcome of loading orders: errors keyed by id, where success means the map is empty. The
 * constructor is private, so instances come only from the two factories.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Orders
{
    public class OrderLoadResult
    {
        public bool Success
        {
            get { return !Errors.Any(); }
        }
        public Dictionary<Guid, string> Errors { get; set; } = new Dictionary<Guid, string>();

        private OrderLoadResult() { }

        public static OrderLoadResult LoadSuccess() { return new OrderLoadResult(); }
        public static OrderLoadResult LoadError(Guid id, string message)
        {
            var loadResult = new OrderLoadResult();
            loadResult.AddError(id, message);
            return loadResult;
        }
        /// <summary>
        /// Keeps the first message for each id; a later message for the same id is dropped rather
        /// than throwing.
        /// </summary>
        public void AddError(Guid id, string message)
        {
            if (!Errors.ContainsKey(id))
            {
                Errors.Add(id, message);
            }
        }
    }
}
