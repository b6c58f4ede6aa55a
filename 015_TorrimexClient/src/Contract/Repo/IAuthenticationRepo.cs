using System.Threading.Tasks;
using Torrimex.Client.Model.Dto.Authentication;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online authentication repo: logs in against the Torrimex server.
    /// </summary>
    public interface IAuthenticationRepo : IBaseAuthenticationRepo
    {
        /// <summary>
        /// Registers a new organisation and its first user.
        /// </summary>
        Task<bool> Register(RegistrationDto registrationDto);
    }
}
