using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of reasons.
    /// </summary>
    public interface IReasonRepo : IBaseReasonRepo, IBaseWebRepo
    {
    }
}
