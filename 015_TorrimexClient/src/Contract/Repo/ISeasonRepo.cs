using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of Season records.
    /// </summary>
    public interface ISeasonRepo : IBaseSeasonRepo, IBaseWebRepo
    {
    }
}
