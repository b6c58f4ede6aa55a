/*
 * Sorts DeviceType values into vendor groups and role groups using equality checks. The group
 * tests build on the vendor tests: IsUhfReader and IsIoDevice each OR together a fixed set of
 * vendor predicates. Each predicate compares only against the enum members it names. A new
 * DeviceType member therefore falls into no group until it is added to the right predicate.
 */
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Enum;
using JetBrains.Annotations;

namespace Melvetor.Squid.Hardware.Extensions
{
    public static class DeviceExtensions
    {
        #region UhfReaders

        public static bool IsSpeedwayDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.SpeedwayRx20;
        }
        /// <summary>
        /// True for exactly the eight Chainway members listed.
        /// </summary>
        public static bool IsChainwayDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.Chainway4000
                   || deviceType == DeviceType.ChainwayC4050
                   || deviceType == DeviceType.ChainwayC72
                   || deviceType == DeviceType.ChainwayP80
                   || deviceType == DeviceType.ChainwayURA8
                   || deviceType == DeviceType.ChainwayC66
                   || deviceType == DeviceType.ChainwayC5P
                   || deviceType == DeviceType.ChainwayU300;
        }
        public static bool IsCipherLabDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.CipherLab;
        }
        public static bool IsCsl203Device(this DeviceType deviceType)
        {
            return deviceType == DeviceType.Csl203;
        }
        /// <summary>
        /// Covers both simulated kinds, UHF reader and IO device, so a true result does not say
        /// which role the device has.
        /// </summary>
        public static bool IsSimulatedDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.SimulatedUhfReader
                   || deviceType == DeviceType.SimulatedIoDevice;
        }

        public static bool IsZebraUhfDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.ZebraUhf;
        }

        /// <summary>
        /// Groups the handheld UHF type with the barcode scanner type, and IsUhfReader counts
        /// neither of them.
        /// </summary>
        public static bool IsZebraHandheldDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.ZebraHandheldUhf
                   || deviceType == DeviceType.ZebraBarcodeScanner;
        }

        public static bool IsKeonnDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.Keonn;
        }

        public static bool IsRodinbellUhfDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.Rodinbell;
        }

        /// <summary>
        /// Counts Speedway, Chainway, CSL203, Zebra UHF and Rodinbell. CipherLab, Keonn, Zebra
        /// handheld and simulated readers return false here.
        /// </summary>
        public static bool IsUhfReader(this DeviceType deviceType)
        {
            return deviceType.IsSpeedwayDevice()
                   || deviceType.IsChainwayDevice()
                   || deviceType.IsCsl203Device()
                   || deviceType.IsZebraUhfDevice()
                   || deviceType.IsRodinbellUhfDevice();
        }
        #endregion

        #region IoDevices

        public static bool IsBarionetDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.BarionetIo;
        }
        public static bool IsHidRelayDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.HidRelayIo;
        }

        public static bool IsAdamIoDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.AdvantechIo;
        }

        public static bool IsNmeaDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.NmeaDevice;
        }

        public static bool IsCoreIoDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.CoreIo;
        }
        public static bool IsUsbBarcodeDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.UsbBarcode;
        }

        public static bool IsNetworkBarcodeDevice(this DeviceType deviceType)
        {
            return deviceType == DeviceType.NetworkBarcode;
        }

        /// <summary>
        /// Checks the runtime type of the instance rather than a DeviceType, so it also holds for
        /// subclasses of T and for interfaces the instance implements. The device must not be null,
        /// since GetType is called on it.
        /// </summary>
        public static bool IsAssignableToType<T>([NotNull] this IDevice device)
        {
            return typeof(T).IsAssignableFrom(device.GetType());
        }
        #endregion

        #region Misc

        /// <summary>
        /// Counts CoreIo, Advantech, Barionet and HID relay devices. NMEA, barcode and simulated IO
        /// types return false.
        /// </summary>
        public static bool IsIoDevice(this DeviceType deviceType)
        {
            return deviceType.IsCoreIoDevice()
                   || deviceType.IsAdamIoDevice()
                   || deviceType.IsBarionetDevice()
                   || deviceType.IsHidRelayDevice();
        }
        #endregion
    }
}
