using SQLite;

namespace Melvetor.Squid.Contract.Model
{
	/// <summary>
	/// generic Sqlite cached table structure that will
	/// automatically populate the primary key
	/// </summary>
	public abstract class SqLiteDbEntity
	{
		/// <summary>
		/// automatically populated primary key for a table
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; } = -1;
	}
}
