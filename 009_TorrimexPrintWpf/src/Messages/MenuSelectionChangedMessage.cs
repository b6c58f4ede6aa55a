namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Published by the menu when an option is picked; carries the view model to show.
    /// </summary>
    public class MenuSelectionChangedMessage
    {
        public MenuSelectionChangedMessage(object viewModel)
        {
            ViewModel = viewModel;
        }

        /// <summary>
        /// The view model the shell activates.
        /// </summary>
        public object ViewModel { get; }
    }
}
