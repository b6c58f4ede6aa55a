namespace Melvetor.Squid.Contract.Configs
{
	/// <summary>
	/// provides the SqLite cache config
	/// </summary>
	public interface ISqLiteCacheServiceConfig
	{
		/// <summary>
		/// the location for the cache to be stored
		/// </summary>
		string CacheLocation { get; set; }
	}
}
