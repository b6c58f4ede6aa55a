/*
 * Backs a modal message: the window title, text and button caption all come from the given model,
 * and Ok closes the dialog with a true result.
 */
using Caliburn.Micro;
using Torrimex.Print.Wpf.Model;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// A modal message with one button that closes it.
    /// </summary>
    public class TorrimexMessageBoxViewModel : Screen
    {
        public TorrimexMessageBoxViewModel(TorrimexMessageBoxModel model)
        {
            Model = model;
            DisplayName = model.Title;
        }

        public TorrimexMessageBoxModel Model { get; }

        public string Title => Model.Title;

        public string Message => Model.Message;

        public string OkText => Model.OkText;

        public void Ok()
        {
            TryClose(true);
        }
    }
}
