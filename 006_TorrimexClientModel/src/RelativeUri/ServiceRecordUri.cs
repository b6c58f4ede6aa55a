/*
 * Route strings for service record calls, covering create, update, tag update, complete, cancel
 * and delete, plus media handling and queries; fixed properties carry no input, while methods
 * place Guids or a tick count into the path.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class ServiceRecordUri
    {
        public static string ServiceName { get {  return "Api/ServiceRecords"; } }

        public static string GetServiceRecords { get { return "GetFilteredServiceRecords"; } }
        public static string CreateServiceRecord { get { return "CreateServiceRecord"; } }
        public static string UpdateServiceRecord { get { return "UpdateServiceRecord"; } }
        public static string UpdateServiceRecordTags { get { return "UpdateServiceRecordTags"; } }
        public static string CompleteServiceRecord { get { return "CompleteServiceRecord"; } }
        public static string CancelServiceRecord { get { return "CancelServiceRecord"; } }
        public static string UploadMedia { get { return "UploadMedia"; } }
        public static string GetDetails { get { return "GetServiceRecords"; } }

        public static string GetDetail(Guid id)
        {
            return $"GetServiceRecord/{id}";
        }

        public static string Delete(Guid id)
        {
            return $"DeleteServiceRecord/{id}";
        }

        /// <summary>
        /// A null tick count becomes the literal segment "null" rather than being left out, the
        /// same rule GetDeletedServices in ServiceMasterUri uses; 500 gives
        /// "GetDeletedServiceRecords/500".
        /// </summary>
        public static string GetDeletedServiceRecords(long? ticks)
        {
            if (!ticks.HasValue)
                return "GetDeletedServiceRecords/null";

            return $"GetDeletedServiceRecords/{ticks}";
        }

        /// <summary>
        /// These media segments are lowercase, and the record Guid precedes the media Guid, the
        /// same order SetPrimaryImage below uses.
        /// </summary>
        public static string DeleteMedia(Guid id, Guid mediaId)
        {
            return $"deletemedia/{id}/{mediaId}";
        }

        public static string SetPrimaryImage(Guid id, Guid mediaId)
        {
            return $"setprimaryimage/{id}/{mediaId}";
        }

        public static string GetItemServiceRecords { get { return "GetFilteredItemServiceRecords"; } }
    }
}
