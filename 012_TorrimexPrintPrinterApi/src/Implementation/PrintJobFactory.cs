/*
 * Builds a print job for a model from its template's type. Each job receives the template service
 * resolved for that same type, the local config service and the logger. Native jobs also receive
 * the order processor service and the label-replication config state. Bartender jobs are built
 * only when Bartender is installed, and other types throw.
 */
using System;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Print.PrinterApi.PrintJobs;
using Torrimex.Printer.State.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrintJobFactory : IPrintJobFactory
    {
        private readonly IPrintEngineFactory _printEngineFactory;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        /// <summary>
        /// Used here only to check whether Bartender is installed.
        /// </summary>
        private readonly IDependencyService _dependencyService;
        private readonly ILogService _logService;
        private readonly ILocalConfigService _localConfigService;
        /// <summary>
        /// Passed only to native jobs.
        /// </summary>
        private readonly IOrderProcessorService _orderProcessorService;
        /// <summary>
        /// Label replication config is passed through unchanged to native jobs; Bartender jobs do
        /// not receive it.
        /// </summary>
        private readonly IStateMachine<LabelReplicationConfig> _labelReplicationConfigState;

        public PrintJobFactory(IPrintEngineFactory printEngineFactory,
                               ITemplateServiceFactory templateServiceFactory,
                               IDependencyService dependencyService,
                               ILocalConfigService localConfigService,
                               IOrderProcessorService orderProcessorService,
                               ILogService logService,
                               IStateMachine<LabelReplicationConfig> labelReplicationConfigState)
        {
            _printEngineFactory = printEngineFactory;
            _templateServiceFactory = templateServiceFactory;
            _dependencyService = dependencyService;
            _logService = logService;
            _localConfigService = localConfigService;
            _orderProcessorService = orderProcessorService;
            _labelReplicationConfigState = labelReplicationConfigState;
        }

        public IPrintJob Create(PrintModel model)
        {
            // model.PrintTemplate must be set, because its TemplateType decides the job type.
            switch (model.PrintTemplate.TemplateType)
            {
                case PrintTemplateType.Bartender:
                    // Returns null rather than throwing when Bartender is missing, so callers must
                    // check the result.
                    return _dependencyService.IsBartenderInstalled ? new BartenderPrintJob(model,
                                                                        _templateServiceFactory.Resolve(PrintTemplateType.Bartender),
                                                                        _localConfigService,
                                                                        _logService) : null;
                case PrintTemplateType.TorrimexNative:
                    return new TorrimexNativePrintJob(model,
                                                    _templateServiceFactory.Resolve(PrintTemplateType.TorrimexNative),
                                                    _localConfigService, 
                                                    _orderProcessorService,
                                                    _logService,
                                                    _labelReplicationConfigState);
                default:
                    // Any type other than the two listed ends here, including types that
                    // PrintEngineFactory would still serve with its native engine.
                    throw new ArgumentOutOfRangeException("model does not have the right TemplateType");
            }
        }
    }
}
