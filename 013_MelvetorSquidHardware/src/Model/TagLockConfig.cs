/*
 * Pairs a UHF tag lock target with a lock state.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Enum;

    public class TagLockConfig
    {
        public UhfTagLockTarget LockTarget { get; set; }

        public UhfTagLockState LockState { get; set; }
    }
}
