using System;

namespace Melvetor.Squid.Contract.Model
{
	/// <summary>
	/// for logging anything with fluent style
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public interface ILogResult<T>
    {
        /// <summary>
        /// When HadError is true, ReturnValue may be the type's default rather than a real result.
        /// </summary>
        bool HadError { get; }
        T ReturnValue { get; }
        Type ExceptionType { get; }
        Exception Exception { get; }
    }
}
