/*
 * Batch of detections; Detections is null until assigned.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Ble
{
    public class BleDetectionCollection
    {
        public List<BleDetectionBase> Detections { get; set; }
    }
}
