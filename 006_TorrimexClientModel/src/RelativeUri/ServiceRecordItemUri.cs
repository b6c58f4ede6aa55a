/*
 * Route strings for service record item calls: fixed segments for list, batch detail, create,
 * update, upload and batch delete, plus methods that put one or two Guids into the path.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class ServiceRecordItemUri
    {
        public static string ServiceName { get { return "Api/ServiceItems"; } }

        public static string GetServiceRecordItems { get { return "GetFilteredServiceItems"; } }
        public static string CreateServiceRecordItem { get { return "CreateServiceItem"; } }
        public static string UpdateServiceRecordItem { get { return "UpdateServiceItem"; } }
        public static string UploadMedia { get { return "UploadMedia"; } }
        public static string DeleteServiceRecordItems { get { return "DeleteServiceItems"; } }
        public static string GetDetails {get { return "GetServiceItems"; }}

        public static string GetDetail(Guid id)
        {
            return $"GetServiceItem/{id}";
        }

        public static string Delete(Guid id)
        {
            return $"DeleteServiceItem/{id}";
        }
        /// <summary>
        /// The item Guid comes first and the media Guid second; both are Guids, so swapping the
        /// arguments still compiles and builds a path, and callers must keep the order.
        /// </summary>
        public static string DeleteMedia(Guid id, Guid mediaId)
        {
            return $"DeleteMedia/{id}/{mediaId}";
        }
        public static string SetPrimaryImage(Guid id, Guid mediaId)
        {
            return $"SetPrimaryImage/{id}/{mediaId}";
        }
    }
}
