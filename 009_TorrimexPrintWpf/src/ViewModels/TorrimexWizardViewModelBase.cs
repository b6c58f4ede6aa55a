/*
 * Base for wizard pages: each page must implement IsValid, and IsCurrentPage raises change
 * notification whenever it is set.
 */
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Messenger;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    public abstract class TorrimexWizardViewModelBase : TorrimexViewModelBase
    {
        private bool _isCurrentPage;

        /// <summary>
        /// Internal, so only code in this assembly can ask a page whether it is valid.
        /// </summary>
        internal abstract bool IsValid();

        public TorrimexWizardViewModelBase(IWindowManager windowManager, ILogService logger) : base(windowManager, logger)
        {

        }

        public bool IsCurrentPage
        {
            get { return _isCurrentPage; }
            set
            {
                _isCurrentPage = value;
                NotifyOfPropertyChange(nameof(IsCurrentPage));
            }
        }
    }
}
