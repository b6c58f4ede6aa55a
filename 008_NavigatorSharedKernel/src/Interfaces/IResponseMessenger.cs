using System.Collections.Generic;
using Navigator.SharedKernel.OpcodeManager;

namespace Navigator.SharedKernel.Interfaces
{
    /// <summary>
    /// Gathers response codes for the caller to read.
    /// </summary>
    public interface IResponseMessenger
    {
        IList<CustomResponseMessage> GetResponseCodes();

        void ClearResponseCodes();

        void AddErrorCodes(IList<CustomResponseMessage> errorCodes);
    }
}
