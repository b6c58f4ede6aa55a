using Caliburn.Micro;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// The file import settings, shown on their own tab of the settings window: conducts the CSV
    /// import mappings list, which activates with this screen.
    /// </summary>
    public class ImportTemplateSettingViewModel : Conductor<TorrimexViewModelBase>
    {
        public ImportTemplateSettingViewModel(ImportTemplateListViewModel importTemplates)
        {
            ActivateItem(importTemplates);
        }
    }
}
