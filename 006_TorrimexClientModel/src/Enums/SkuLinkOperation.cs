/*
 * Whether an operation links or unlinks a SKU.
 */
namespace Torrimex.Client.Model.Enums;

public enum SkuLinkOperation
{
    Link,
    Unlink
}
