using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Users;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of users.
    /// </summary>
    public interface IUserRepo : IBaseWebRepo
    {
        /// <summary>
        /// The user that is logged in.
        /// </summary>
        Task<UserDetailDto> GetLoggedInUser();
    }
}
