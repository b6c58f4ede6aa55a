/*
 * Decides once, in the constructor, whether BarTender support is available. Two things are needed:
 * the EnableBartender configuration flag, and installed dependent software whose name contains
 * "bartender" in any case.
 */
using System;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class DependencyService : IDependencyService
    {
        private readonly ILocalConfigService _localConfigService;

        public bool IsBartenderInstalled { get; private set; }

        public DependencyService(ILocalConfigService localConfigService)
        {
            _localConfigService = localConfigService;
            // The && skips the software check entirely when the flag is off. Null names fail the
            // match.
            IsBartenderInstalled = _localConfigService.EnableBartender && DependencyExtensions.IsDependentSoftwareInstalled(s => s?.ToLower().Contains("bartender") ?? false);
        }
    }
}
