namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// Allows you to serialise or deserialise an object to/from JSON
	/// </summary>
	public interface ISerialiserService
    {
        /// <summary>
        /// Serialise an object to JSON
        /// </summary>
        /// <param name="obj">The object to serialise</param>
        /// <returns></returns>
        string Serialise(object obj);
        /// <summary>
        /// Deserialise a JSON string to an object of type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        T Deserialise<T>(string json);
	}
}
