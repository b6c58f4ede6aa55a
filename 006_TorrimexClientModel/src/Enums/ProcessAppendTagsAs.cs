namespace Torrimex.Client.Model.Enums;

/// <summary>
/// Unique is 0, so an unset value applies the mode in which any SKU tag is an error.
/// </summary>
public enum ProcessAppendTagsAs
{
    /// <summary>
    /// The appended tags aren't SKUs and are expected to be unique Item tags.  This will throw 
    /// an error if any tags are SKUs
    /// </summary>
    Unique,
    /// <summary>
    /// The tags are going to be outers of sku inner tags - this could be a mix of SKU/unique Item tags among the appended tags list
    /// </summary>
    OuterSkus,
    /// <summary>
    /// The tags are going to be inners of sku outer tags - this could be a mix of SKU/unique Item tags among the appended tags list
    /// </summary>
    InnerSkus,
}
