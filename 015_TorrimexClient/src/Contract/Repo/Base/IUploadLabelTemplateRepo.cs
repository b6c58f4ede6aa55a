/*
 * Uploads a label template from a stream, with its file path and media details, and reports
 * success.
 */
using Torrimex.Client.Model.Dto;
using System.IO;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IUploadLabelTemplateRepo
    {
        Task<bool> UploadLabelTemplate(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto);
    }
}
