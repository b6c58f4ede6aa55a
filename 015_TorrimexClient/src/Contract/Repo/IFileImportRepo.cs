using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.InboundIntegrations;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo that imports entities in bulk.
    /// </summary>
    public interface IFileImportRepo : IBaseWebRepo
    {
        /// <summary>
        /// Creates or updates the items the upload holds.
        /// </summary>
        Task<FileUploadResultDto> ImportItems(FileUploadDto fileUploadDto);
    }
}
