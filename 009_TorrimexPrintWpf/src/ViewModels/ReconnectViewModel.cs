/*
 * A dialog that lets the user retry reaching the server. Retry checks connectivity once and closes
 * with true on success, while Cancel closes with false. MainViewModel reads that result to decide
 * whether to restart the paused print queues.
 */
using Caliburn.Micro;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// Shown when the server cannot be reached: tries again on request and closes once the server
    /// answers.
    /// </summary>
    public class ReconnectViewModel : TorrimexViewModelBase
    {
        private readonly IOnlineConnectivityService _onlineConnectivityService;
        private string _message = "The server cannot be reached. Check the connection and try again.";
        private bool _canRetry = true;

        public ReconnectViewModel(IWindowManager windowManager, ILogService logger, IOnlineConnectivityService onlineConnectivityService)
            : base(windowManager, logger)
        {
            _onlineConnectivityService = onlineConnectivityService;
        }

        public override string PageName => "Reconnect";

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                NotifyOfPropertyChange(nameof(Message));
            }
        }

        public bool CanRetry
        {
            get => _canRetry;
            set
            {
                _canRetry = value;
                NotifyOfPropertyChange(nameof(CanRetry));
            }
        }

        public async void Retry()
        {
            // Through Caliburn's Can-prefix convention this disables Retry while a check runs, so
            // checks never overlap.
            CanRetry = false;
            Message = "Connecting...";
            if (await _onlineConnectivityService.CheckOnlineNowAsync())
            {
                // Closing with true is the only result that makes MainViewModel restart the paused
                // queues.
                TryClose(true);
                return;
            }
            Message = "Still offline. Check the connection and try again.";
            // Re-enabled only after a failed check; the dialog stays open for another try.
            CanRetry = true;
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
