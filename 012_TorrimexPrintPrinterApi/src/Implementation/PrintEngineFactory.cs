/*
 * Chooses a print engine by template type. Bartender gets a new engine on each call only when
 * Bartender is installed, and null otherwise. TorrimexNative and any other type get one engine
 * that is created on first request and then reused by this factory.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrintEngineFactory : IPrintEngineFactory
    {
        private readonly IDependencyService _dependencyService;
        private readonly ILogService _logService;
        /// <summary>
        /// Created lazily on the first non-Bartender request and returned for every later one.
        /// </summary>
        private TorrimexPrintEngine _torrimexPrintEngine;

        public PrintEngineFactory(IDependencyService dependencyService, ILogService logService)
        {
            _dependencyService = dependencyService;
            _logService = logService;
        }

        public IPrintEngine Create(PrintTemplateType type)
        {
            switch (type)
            {
                case PrintTemplateType.Bartender:
                    return _dependencyService.IsBartenderInstalled ? new BtPrintEngine(_logService) : null;
                case PrintTemplateType.TorrimexNative:
                default:
                    if (_torrimexPrintEngine == null)
                        _torrimexPrintEngine = new TorrimexPrintEngine();
                    return _torrimexPrintEngine;
            }
        }
    }
}
