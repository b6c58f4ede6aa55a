using Torrimex.Client.Contract.Repo.Base;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for 
    /// CRUD operations against the Squid Web Api for Large Messages
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="LargeMessageRepo"/>
    /// <seealso cref="IBaseWebRepo"/>
    public interface ILargeMessageRepo : IBaseWebRepo
    {
        /// <summary>
        /// Returns the message as a string. It is keyed by a string message id, not a Guid like the
        /// other repos.
        /// </summary>
        Task<string> GetLargeMessage(string messageId);
    }
}
