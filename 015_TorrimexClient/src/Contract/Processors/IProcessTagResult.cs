using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Client.Contract.Processors
{
    /// <summary>
    /// Result of processing one tag read. Which members are set depends on what the tag was taken
    /// to be.
    /// </summary>
    public interface IProcessTagResult
    {
        bool IsRecognised { get; }

        /// <summary>
        ///     Set if the tag represented a recognised sku, if believed to be an SKU
        /// </summary>
        ReadOrderSkuDto SkuLineItem { get; }

        /// <summary>
        ///     Set if the tag represented a recognised item, if believed to be an item.
        /// </summary>
        ReadOrderItemDto ItemLineItem { get; }

        /// <summary>
        ///     Set if the read was a valid GTIN 
        /// </summary>
        string Gtin { get; }
    }
}
