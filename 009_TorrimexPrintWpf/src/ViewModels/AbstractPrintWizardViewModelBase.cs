using System.Collections.ObjectModel;
using Caliburn.Micro;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// A print wizard: shows its pages one at a time, moves on only when the current page is valid,
    /// and runs CompletePrintWizardAction when the last page is finished.
    /// </summary>
    public abstract class AbstractPrintWizardViewModelBase : Conductor<TorrimexWizardViewModelBase>, IAbstractPrintWizardViewModelBase
    {
        private ObservableCollection<TorrimexWizardViewModelBase> _pages;
        private TorrimexWizardViewModelBase _currentPage;
        private bool _isLoading;

        protected AbstractPrintWizardViewModelBase()
        {
            DisplayName = "Melvetor Print";
        }

        /// <summary>
        /// The wizard's pages in order.
        /// </summary>
        public ObservableCollection<TorrimexWizardViewModelBase> Pages
        {
            get => _pages;
            set
            {
                _pages = value;
                NotifyOfPropertyChange(nameof(Pages));
            }
        }

        /// <summary>
        /// The page shown; setting it activates it.
        /// </summary>
        public TorrimexWizardViewModelBase CurrentPage
        {
            get => _currentPage;
            set
            {
                if (_currentPage != null)
                {
                    _currentPage.IsCurrentPage = false;
                }
                _currentPage = value;
                if (_currentPage != null)
                {
                    _currentPage.IsCurrentPage = true;
                }
                ActivateItem(value);
                NotifyOfPropertyChange(nameof(CurrentPage));
                NotifyOfPropertyChange(nameof(CanBack));
                NotifyOfPropertyChange(nameof(CanNext));
                NotifyOfPropertyChange(nameof(CanFinish));
            }
        }

        /// <summary>
        /// True while a page loads its data.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                NotifyOfPropertyChange(nameof(IsLoading));
            }
        }

        /// <summary>
        /// The first page shows when the wizard opens.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            if (CurrentPage == null && Pages?.Count > 0)
            {
                CurrentPage = Pages[0];
            }
        }

        private int CurrentIndex => Pages?.IndexOf(CurrentPage) ?? -1;

        public bool CanBack => CurrentIndex > 0;

        public bool CanNext => CurrentIndex >= 0 && CurrentIndex < Pages.Count - 1;

        public bool CanFinish => CurrentIndex >= 0 && CurrentIndex == Pages.Count - 1;

        public void Back()
        {
            if (CanBack)
            {
                CurrentPage = Pages[CurrentIndex - 1];
            }
        }

        public void Next()
        {
            if (CanNext && CurrentPage.IsValid())
            {
                CurrentPage = Pages[CurrentIndex + 1];
            }
        }

        /// <summary>
        /// Completes the wizard when the last page is valid.
        /// </summary>
        public void Finish()
        {
            if (CanFinish && CurrentPage.IsValid())
            {
                CompletePrintWizardAction();
            }
        }

        public void Cancel()
        {
            TryClose(false);
        }

        /// <summary>
        /// Closes the wizard with a positive result; wizards add their print work before or after.
        /// </summary>
        protected virtual void CompletePrintWizardAction()
        {
            TryClose(true);
        }
    }
}
