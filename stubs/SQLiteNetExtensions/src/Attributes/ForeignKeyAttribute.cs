// Stand-in for SQLiteNetExtensions, which is not served: only what the project calls, over
// sqlite-net.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Marks the (indexed) column that holds the primary key of the owning row of the given type.
    /// </summary>
    public class ForeignKeyAttribute : IndexedAttribute
    {
        /// <summary>
        /// The type of the owning row.
        /// </summary>
        public Type ForeignType { get; }

        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }
    }
}
