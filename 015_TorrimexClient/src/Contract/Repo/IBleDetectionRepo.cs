/*
 * Declares uploading a batch of detections, given as any sequence of BleDetectionBase values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model.Dto.Ble;

namespace Torrimex.Client.Contract.Repo
{
    public interface IBleDetectionRepo
    {
        Task UploadDetections(IEnumerable<BleDetectionBase> detections);
    }
}
