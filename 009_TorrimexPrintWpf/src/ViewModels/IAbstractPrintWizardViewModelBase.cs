/*
 * Exposes a readable and writable loading flag for print wizard view models.
 */
namespace Torrimex.Print.Wpf.ViewModels
{
    public interface IAbstractPrintWizardViewModelBase
    {
        bool IsLoading { get; set; }
    }
}
