namespace Melvetor.Squid.Contract.Configs
{
	/// <summary>
	/// Describes the base config for a file service
	/// </summary>
	public interface IFileServiceConfig
	{
		/// <summary>
		/// the root path to store files in.
		/// </summary>
		string RootPath { get; }
	}
}
