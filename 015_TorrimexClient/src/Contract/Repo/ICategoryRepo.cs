using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of Category records.
    /// </summary>
    public interface ICategoryRepo : IBaseCategoryRepo, IBaseWebRepo
    {
    }
}
