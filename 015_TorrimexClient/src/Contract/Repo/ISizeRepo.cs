using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of Size records.
    /// </summary>
    public interface ISizeRepo : IBaseSizeRepo, IBaseWebRepo
    {
    }
}
