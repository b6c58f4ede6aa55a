using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of ProductFamily records.
    /// </summary>
    public interface IProductFamilyRepo : IBaseProductFamilyRepo, IBaseWebRepo
    {
    }
}
