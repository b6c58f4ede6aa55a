using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ExtendedProperties;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of extended property definitions.
    /// </summary>
    public interface IExtendedPropertyRepo : IBaseWebRepo
    {
        Task<PageResult<ExtendedPropertySummaryDto>> QueryExtendedProperties(string oDataQueryOptions = null);
    }
}
