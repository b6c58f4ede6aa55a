/*
 * Accumulates validation failures for order lines. Each failure pairs an order id and an optional
 * SKU id with an OrderValidationState. The result is valid only while no failure has been added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Processors.Orders
{
    public class OrderValidationResult
    {
        private List<OrderLineValidationError> _errors = new List<OrderLineValidationError>();

        public bool IsValid => !_errors.Any();

        /// <summary>
        /// Returns the live list, so callers that add or remove entries directly change IsValid.
        /// </summary>
        public List<OrderLineValidationError> Errors => _errors;

        /// <summary>
        /// Duplicates are kept, unlike OrderLoadResult.AddError.
        /// </summary>
        public void AddError(Guid orderId, Guid? skuId, OrderValidationState validationResult)
        {
            _errors.Add(new OrderLineValidationError(orderId, skuId, validationResult));
        }
    }

    public class OrderLineValidationError
    {
        public Guid OrderId { get; set; }
        public Guid? SkuId { get; set; }
        public OrderValidationState ValidationResult { get; set; }

        public OrderLineValidationError(Guid orderId, Guid? skuId, OrderValidationState validationResult)
        {
            this.OrderId = orderId;
            this.SkuId = skuId;
            ValidationResult = validationResult;
        }
    }
}
