// Stand-in for SQLiteNetExtensions, which is not served: only what the project calls, over
// sqlite-net.
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Keeps the list property out of the table; its elements are the rows of the element type
    /// whose [ForeignKey] to this type holds this row's primary key.
    /// </summary>
    public class OneToManyAttribute : IgnoreAttribute
    {
    }
}
