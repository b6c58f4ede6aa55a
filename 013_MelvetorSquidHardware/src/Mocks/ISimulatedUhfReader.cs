/*
 * Controls a simulated UHF reader. Tag sequences come from a list, a file path or a stream. Other
 * methods set GPI inputs, simulate errors and lost connections, and allow or refuse connecting.
 */
using System.Collections.Generic;
using System.IO;
using Melvetor.Squid.Hardware.Enum;

namespace Melvetor.Squid.Hardware.Mocks
{
    public interface ISimulatedUhfReader
    {
        void ResetSimSequence();
        void UploadSimulatedTagSequence(List<SimulatedTagRead> simTags);
        void LoadSimulationDataFromFile(string filePath);
        void LoadSimulationDataFromFile(Stream stream);
        bool SetGpi(int portNo, GpioStatus status);
        void SimError();
        void SimLostConnection();
        void CanConnect(bool allow);
    }
}
