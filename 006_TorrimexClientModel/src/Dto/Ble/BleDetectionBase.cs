/*
 * Shared fields of a Bluetooth Low Energy tag detection: tag, time, detector, location as a
 * geohash with optional coordinates, and average RSSI.
 */
using System;

namespace Torrimex.Client.Model.Dto.Ble
{
    public abstract class BleDetectionBase : IBleDetection
    {
        public string TagNumber { get; set; }
        public DateTime Timestamp { get; set; }
        public string DetectedBy { get; set; }
        public string LocationGeoHash { get; set; }
        public double? Lat { get; set; }
        public double? Long { get; set; }
        public double? AverageRssi { get; set; }

    }
}
