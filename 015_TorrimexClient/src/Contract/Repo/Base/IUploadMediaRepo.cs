using Torrimex.Client.Model.Dto;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Interface for uploading media and modifying.
    /// </summary>
    public interface IUploadMediaRepo
    {
        /// <summary>
        /// Upload file as Media
        /// </summary>
        /// <param name="inputStream">File bytes</param>
        /// <param name="fullFilePath">Full file path</param>
        /// <param name="mediaDto">Information about the media</param>
        Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto);

        /// <summary>
        /// Upload a hyperlink as Media
        /// </summary>
        /// <param name="mediaDto">Information about the media and hyperlink content</param>
        Task<bool> UploadHyperlink(UploadMediaDto mediaDto);
    }

    /// <summary>
    /// Interface for media items which include the main Entity as return value
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IUploadMediaRepo<T> : IUploadMediaRepo
    {
        /// <summary>
        /// Delete a Media attached to the main Entity
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="mediaId"></param>
        /// <returns></returns>
        Task<T> DeleteMedia(Guid itemId, Guid mediaId);

        /// <summary>
        /// Set the primary image for the Entity from given media id
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="mediaId"></param>
        /// <returns></returns>
        Task<T> MakePrimaryImage(Guid itemId, Guid mediaId);

    }
}
