using Caliburn.Micro;

namespace Torrimex.Print.Wpf.Model
{
    /// <summary>
    /// The state the fast tagging screens show: whether they are still starting up (and why), and
    /// the latest scan or print message.
    /// </summary>
    public class FastTagModel : PropertyChangedBase
    {
        private bool _isInitializing;
        private string _initMessage;
        private string _fastTagMessage;

        /// <summary>
        /// True while the printer or scanner is not ready; scans are ignored then.
        /// </summary>
        public bool IsInitializing
        {
            get => _isInitializing;
            set
            {
                _isInitializing = value;
                NotifyOfPropertyChange(nameof(IsInitializing));
            }
        }

        /// <summary>
        /// Why the screen is not ready.
        /// </summary>
        public string InitMessage
        {
            get => _initMessage;
            set
            {
                _initMessage = value;
                NotifyOfPropertyChange(nameof(InitMessage));
            }
        }

        /// <summary>
        /// The latest scan or print message.
        /// </summary>
        public string FastTagMessage
        {
            get => _fastTagMessage;
            set
            {
                _fastTagMessage = value;
                NotifyOfPropertyChange(nameof(FastTagMessage));
            }
        }
    }
}
