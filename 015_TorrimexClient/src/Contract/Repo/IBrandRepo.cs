using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of Brand records.
    /// </summary>
    public interface IBrandRepo : IBaseBrandRepo, IBaseWebRepo
    {
    }
}
