/*
 * Stands in for ISoundService without producing sound: each play, start and stop method returns at
 * once, and the volume setters store nothing.
 */
namespace Melvetor.Squid.Hardware.Mocks
{
    using Melvetor.Squid.Hardware.Contract.Services;

    public class MockSoundService : ISoundService
    {
        public void BarcodeFailureSound()
        {
        }

        public void BarcodeSuccessSound()
        {
        }

        /// <summary>
        /// Always reports 50, whatever SetVolume was called with, because SetVolume keeps no value.
        /// </summary>
        public double GetVolume()
        {
            return 50;
        }

        public void ReaderErrorSound()
        {
        }

        /// <summary>
        /// Returns 0 for every proximity value.
        /// </summary>
        public int SetGeigerProximity(double val)
        {
            return 0;
        }

        public void SetGeigerVolume(double vol)
        {
        }

        public void SetVolume(double val)
        {
        }

        public void StartLoopingForGeiger()
        {
        }

        public void StartReadingSound()
        {
        }

        public void StopLoopingForGeiger()
        {
        }

        public void StopReadingSound()
        {
        }

        public void TagReadSound()
        {
        }
    }
}
