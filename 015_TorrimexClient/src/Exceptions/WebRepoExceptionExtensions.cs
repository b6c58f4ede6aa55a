using System;

namespace Torrimex.Client.Exceptions
{
    /// <summary>
    /// Builders of the repo exceptions the offline repos throw.
    /// </summary>
    public static class WebRepoExceptionExtensions
    {
        /// <summary>
        /// An exception of the same repo type saying the logged-in user may not call the method.
        /// </summary>
        public static T UnauthorizedAccessException<T>(this T exception, string methodName) where T : WebRepoException
        {
            return (T)Activator.CreateInstance(typeof(T), $"Not authorised to call {methodName}.");
        }
    }
}
