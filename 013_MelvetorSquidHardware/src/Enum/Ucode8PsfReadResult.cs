/*
 * Reports a PSF read outcome; NotSetPSF aliases UnsetPSF, and zero means Failed.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum Ucode8PsfReadResult
    {
        Failed = 0,
        SetPSF = 1,
        UnsetPSF = 2,
        NotSetPSF = UnsetPSF
    }
}
