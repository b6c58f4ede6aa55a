/*
 * Device models are numbered from 1, so a default value of 0 names no device.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum DeviceType
    {
        SpeedwayR220Reader = 1,
        SpeedwayR420Reader,
        Barionet,
        ZebraMotorolaReader,
        Csl203Reader,
        AdamIo,
        RodinbellReader,
        CoreIo,
        Chainway,
        NmeaDevice
    }
}
