/*
 * Gives a cacheable object a settable string Id.
 */
namespace Torrimex.Client.Model;

public interface ICacheable
{
    public string Id { get; set; }
}
