/*
 * Backs a dialog that lists the templates available to one printer and lets the user choose one,
 * choose none, or cancel. The constructor copies the given templates into TemplateList and
 * preselects the one whose path matches the current template. Select and Clear both close with a
 * true result, and Cancel closes with false. After the dialog closes, the caller reads
 * SelectedTemplate, which is null after Clear.
 */
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Logging.Contract;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    public class PrinterTemplateSelectionViewModel : TorrimexViewModelBase
    {
        private ObservableCollection<TemplateWithImage> _templateList = new ObservableCollection<TemplateWithImage>();
        private TemplateWithImage _selectedTemplate;

        public string PrinterName { get; }

        public ObservableCollection<TemplateWithImage> TemplateList
        {
            get => _templateList;
            set
            {
                _templateList = value;
                NotifyOfPropertyChange(() => TemplateList);
            }
        }

        public TemplateWithImage SelectedTemplate
        {
            get => _selectedTemplate;
            set
            {
                _selectedTemplate = value;
                NotifyOfPropertyChange(() => SelectedTemplate);
                // CanSelectAction is computed from SelectedTemplate, so this notification is what
                // makes Caliburn.Micro re-check the guard for SelectAction whenever the selection
                // changes.
                NotifyOfPropertyChange(() => CanSelectAction);
            }
        }

        public PrinterTemplateSelectionViewModel(IWindowManager windowManager, ILogService logService, IEnumerable<TemplateWithImage> templateList, string printerName, string currentTemplatePath = null)
            : base(windowManager, logService)
        {
            PrinterName = printerName;
            PageName = "Select Template - " + printerName;

            TemplateList = new ObservableCollection<TemplateWithImage>(templateList);

            if (!string.IsNullOrEmpty(currentTemplatePath))
            {
                // Matching uses exact string equality on TemplatePath. If nothing matches,
                // SelectedTemplate stays null and Select remains disabled until the user picks a
                // template.
                SelectedTemplate = TemplateList.FirstOrDefault(t => t.TemplatePath == currentTemplatePath);
            }
        }

        public void SelectAction()
        {
            TryClose(true);
        }

        public bool CanSelectAction => SelectedTemplate != null;

        public void ClearAction()
        {
            // The selection is cleared before closing with true, so a caller that sees a positive
            // result gets null instead of the previously chosen template.
            SelectedTemplate = null;
            TryClose(true);
        }

        public void CancelAction()
        {
            TryClose(false);
        }
    }
}
