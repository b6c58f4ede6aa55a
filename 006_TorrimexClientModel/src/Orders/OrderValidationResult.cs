/*
 * Collects per-line validation errors, keyed by consolidated line id, together with an order state
 * flag, and reports validity from both.
 */
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Orders
{
    /// <summary>
    /// Represents the result of validating an order for saving back to industrial api
    /// </summary>
    public class OrderValidationResult
    {
        private List<OrderLineValidationError> _errors = new List<OrderLineValidationError>();

        /// <summary>
        /// Order state valid and order has no errors
        /// </summary>
        public bool IsValid => !_errors.Any() && !InvalidOrderState;
        public bool InvalidOrderState { get; set; }
        /// <summary>
        /// Exposes the backing list itself, so any error added through it also makes IsValid false.
        /// </summary>
        public List<OrderLineValidationError> Errors => _errors;

        public void AddError(string consolidatedLineId, OrderSkuLineError error)
        {
            _errors.Add(new OrderLineValidationError(consolidatedLineId, error));
        }

        public override string ToString()
        {
            // Each line error prints as its line id and error, joined with commas. Example: an
            // invalid state with no line errors gives "InvalidOrderState: True. Line Errors: ".
            return IsValid ? "Valid" : $"InvalidOrderState: {InvalidOrderState}. Line Errors: {string.Join(", ", Errors)}";
        }
    }

    public class OrderLineValidationError
    {
        public string ConsolidatedOrderLineId { get; set; }
        public OrderSkuLineError Error { get; set; }

        public OrderLineValidationError(string consolidatedLineId, OrderSkuLineError error)
        {
            ConsolidatedOrderLineId = consolidatedLineId;
            Error = error;
        }

        public override string ToString()
        {
            return $"LineId: {ConsolidatedOrderLineId}, Error: {Error}";
        }
    }
}
