using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of Supplier records.
    /// </summary>
    public interface ISupplierRepo : IBaseSupplierRepo, IBaseWebRepo
    {
    }
}
