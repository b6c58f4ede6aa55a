using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of MerchandiseDepartment records.
    /// </summary>
    public interface IMerchandiseDepartmentRepo : IBaseMerchandiseDepartmentRepo, IBaseWebRepo
    {
    }
}
