namespace Melvetor.Squid.Hardware.Contract.Services
{
    /// <summary>
    /// Plays the reader's and scanner's feedback sounds, including the proximity (Geiger) tone.
    /// </summary>
    public interface ISoundService
    {
        /// <summary>
        /// Sound for a failed barcode scan.
        /// </summary>
        void BarcodeFailureSound();

        /// <summary>
        /// Sound for a successful barcode scan.
        /// </summary>
        void BarcodeSuccessSound();

        /// <summary>
        /// The volume in percent.
        /// </summary>
        double GetVolume();

        /// <summary>
        /// Sound for a reader error.
        /// </summary>
        void ReaderErrorSound();

        /// <summary>
        /// Sets the proximity tone from a signal value.
        /// </summary>
        int SetGeigerProximity(double val);

        /// <summary>
        /// Sets the proximity tone's volume.
        /// </summary>
        void SetGeigerVolume(double vol);

        /// <summary>
        /// Sets the volume in percent.
        /// </summary>
        void SetVolume(double val);

        /// <summary>
        /// Starts the proximity tone.
        /// </summary>
        void StartLoopingForGeiger();

        /// <summary>
        /// Sound for the reader starting.
        /// </summary>
        void StartReadingSound();

        /// <summary>
        /// Stops the proximity tone.
        /// </summary>
        void StopLoopingForGeiger();

        /// <summary>
        /// Sound for the reader stopping.
        /// </summary>
        void StopReadingSound();

        /// <summary>
        /// Sound for a newly read tag.
        /// </summary>
        void TagReadSound();
    }
}
