using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="Template"/> related actions
    /// </summary>
    public interface ITemplateRepo : IBaseTemplateRepo, IBaseWebRepo
    {
        /// <summary>
        /// Gets the list of template details for a requested list of template ids
        /// </summary>
        /// <param name="dto">Dto which contains an <see cref="IEnumerable{T}"/> of template ids</param>
        /// <returns>The list of templates - or empty if no templates were found</returns>
        Task<List<TemplateDetailDto>> GetDetailedTemplates(GetDetailedTemplatesDto dto);
    }
}
