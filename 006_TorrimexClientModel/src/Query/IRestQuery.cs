/*
 * Paged query: Take and Skip select a page, and AsRestQuery returns the query's string form.
 */
namespace Torrimex.Client.Model.Query
{
    public interface IRestQuery<T>
    {
        int Take { get; set; }
        int Skip { get; set; }

        string AsRestQuery();
    }
}
