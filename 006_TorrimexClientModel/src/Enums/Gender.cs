/*
 * Product gender or age categories, numbered 0 to 5 in declaration order.
 */
namespace Torrimex.Client.Model.Enums;


public enum Gender
{
    Mens,
    Womens,
    Boys,
    Girls,
    Unisex,
    Kids
}
