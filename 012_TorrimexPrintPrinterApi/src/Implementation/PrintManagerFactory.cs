/*
 * Builds a PrintManager for a given printer name. It passes the same printer factory, job factory,
 * config service and order service to every manager, while calling the scheduler delegate once per
 * manager. Each manager therefore gets the scheduler that delegate returns at that call.
 */
using Torrimex.Print.PrinterApi.Contract;
using System;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrintManagerFactory : IPrintSchedulerFactory
    {
        private readonly IPrinterFactory _printerFactory;

        private readonly IPrintJobFactory _printJobFactory;

        /// <summary>
        /// Called once in each Create; the manager disposes the scheduler it receives.
        /// </summary>
        private readonly Func<IPrintJobScheduler> _printjobSchedulerFactory;
        private readonly ILocalConfigService _localConfigService;
        private IOrderProcessorService _orderProcessorService;

        public PrintManagerFactory(
            IPrinterFactory printerFactory,
            IPrintJobFactory printJobFactory,
            Func<IPrintJobScheduler> printjobSchedulerFactory,
            ILocalConfigService localConfigService,
            IOrderProcessorService orderProcessorService)
        {
            _printerFactory = printerFactory;
            _printJobFactory = printJobFactory;
            _printjobSchedulerFactory = printjobSchedulerFactory;
            _localConfigService = localConfigService;
            _orderProcessorService = orderProcessorService;
        }

        /// <summary>
        /// The name becomes the manager's PrinterName and its state file name, e.g. "P1" gives
        /// "P1.json".
        /// </summary>
        public IPrintManager Create(string name)
        {
            return new PrintManager(
                name,
                _printerFactory,
                _printJobFactory,
                _printjobSchedulerFactory(),
                _localConfigService,
                _orderProcessorService);
        }
    }
}
