/*
 * Resolves a printer by name against the configured printer settings. It builds a driver-specific
 * printer on first use and caches it by name in a concurrent dictionary shared by all calls. The
 * configuration is read again on every call, so a name must still be configured to be returned,
 * even when it is cached. It also looks up SATO port information, logging failures and returning
 * null.
 */
using System;
using System.Collections.Concurrent;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.PrinterApi.Printers;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Logging.Contract;
using SATOPrinterAPI.Driver;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class TorrimexPrinterFactory : IPrinterFactory
    {
        private readonly IStateMachine<PrinterSettingModel> _configManager;
        private readonly IDependencyService _dependencyService;
        private readonly ILogService _logger;
        /// <summary>
        /// Cache keyed by printer name; nothing here removes entries, so a cached printer keeps
        /// being returned even if its configured driver type changes.
        /// </summary>
        private ConcurrentDictionary<string,ITorrimexPrinter> _availablePrinters= new ConcurrentDictionary<string, ITorrimexPrinter>();


        public TorrimexPrinterFactory(IStateMachine<PrinterSettingModel> configManager,IDependencyService dependencyService,ILogService logger)
        {
            _configManager = configManager;
            _dependencyService = dependencyService;
            _logger = logger;
        }

        public async System.Threading.Tasks.Task<ITorrimexPrinter> ResolveAsync(string printerName)
        {
            var configList = await _configManager.GetStateCollectionAsync();
            foreach (var printerConfig in configList)
            {
                // Names are compared exactly and case-sensitively, and the first configuration
                // with a matching name is used.
                if (printerConfig.Name == printerName)
                {
                    if (_availablePrinters.ContainsKey(printerName) && _availablePrinters.TryGetValue(printerName, out ITorrimexPrinter printer))
                    {
                        return printer;
                    }
                    if (printerConfig.PrinterType == PrinterDriverType.Bartender)
                    {
                        // When Bartender is not installed, the result is null; it is not cached,
                        // and null is returned.
                        printer = _dependencyService.IsBartenderInstalled ? new BartenderPrinter(printerName,_logger) : null;

                    }
                    else if (printerConfig.PrinterType == PrinterDriverType.Sato)
                    {
                        printer = new SbplPrinter(printerConfig,_logger);
                    }
                    else if (printerConfig.PrinterType == PrinterDriverType.Mock)
                    {
                        // The mock printer always gets the fixed name "Mock Printer", but it is
                        // cached under the configured name.
                        printer = new MockPrinter("Mock Printer", _logger);
                    }
                    else if (printerConfig.PrinterType == PrinterDriverType.Zebra)
                    {
                        printer = new Zpl2Printer(printerConfig,_logger);
                    }
                    else
                    {
                        // A driver type not listed above throws, and nothing is cached.
                        throw new ArgumentNullException($"Printer type '{printerConfig.PrinterType}' not registered for printer '{printerName}'");
                    }
                    if(printer != null)
                    {
                        // If a concurrent call stored a printer for the same name first, this
                        // call's instance replaces it, so the last writer wins.
                        _availablePrinters.AddOrUpdate(printerName, printer, (k, v) => { return printer; });
                    }
                    
                    return printer;
                }
            }
            // Reached when no configuration has this name, even if a printer for the name is still
            // cached.
            throw new ArgumentNullException($"Printer with name {printerName} is not registered");
        }
        /// <summary>
        /// Any exception from the SATO lookup is logged and turned into a null result.
        /// </summary>
        public PortInfo GetSatoPortInfoByDriverName(string driverName)
        {
            try
            {
                var portInfo = SbplPrinter.GetPortInfoByDriverName(driverName);
                return portInfo;
            }
            catch (Exception e)
            {
                _logger.LogMessage("Error GetSatoPortInfoByDriverName", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, e);
                return null;
            }
        }
    }
}
