using Torrimex.Client.Model.Model.Authentication;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for 
    /// Read/Write operations against the Web Database for storing authentication data.
    /// 
    /// Supports fallback if web is unavailable.  In this case authenticates against local database
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="IBaseAuthenticationRepo"/>
    /// <see cref="OfflineBackedAuthenticationRepo"/>
    /// <see cref="IBaseWebRepo"/>
    /// <seealso cref="IBaseOfflineRepo"/>
    public interface IOfflineBackedAuthenticationRepo : IBaseAuthenticationRepo
    {
        /// <summary>
        /// Delete all records from 
        /// offline storage db record in table 
        /// <see cref="Db.Models.Constants.DbSchemaNames.Authentication"/>
        /// </summary>
        Task DeleteAllAuthenticatedUsers();

        /// <summary>
        /// Return the authenticated user from local database table 
        /// <see cref="Db.Models.Constants.DbSchemaNames.Authentication"/>
        /// 
        /// If there is no authenticated user, returns null
        /// </summary>
        Task<AuthenticatedUser> GetAuthenticatedUser();

        /// <summary>
        /// Delete all records from 
        /// offline storage db record in table 
        /// <see cref="Db.Models.Constants.DbSchemaNames.Authentication"/>
        /// </summary>
        Task DeleteAllAuthenticatedAgents();

        /// <summary>
        /// Return the authenticated agent from local database table 
        /// <see cref="Db.Models.Constants.DbSchemaNames.Authentication"/>
        /// 
        /// If there is no authenticated agent, returns null
        /// </summary>
        Task<AuthenticatedAgent> GetAuthenticatedAgent();
    }
}
