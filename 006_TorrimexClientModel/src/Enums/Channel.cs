/*
 * Sales channels, numbered 0 to 2 in declaration order.
 */
namespace Torrimex.Client.Model.Enums;

public enum Channel
{
    InStore,
    Online,
    Marketplace
}
