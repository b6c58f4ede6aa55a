using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of Style records.
    /// </summary>
    public interface IStyleRepo : IBaseStyleRepo, IBaseWebRepo
    {
    }
}
