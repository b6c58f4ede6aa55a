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
        /// <summary>
        /// One page of extended properties matching the OData options; the total count is always asked for.
        /// </summary>
        Task<PageResult<ExtendedPropertySummaryDto>> QueryExtendedProperties(string oDataQueryOptions = null);
    }
}
