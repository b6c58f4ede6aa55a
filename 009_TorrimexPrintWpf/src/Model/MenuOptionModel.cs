using System;
using System.Windows.Input;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.WpfHelpers;

namespace Torrimex.Print.Wpf.Model
{
    /// <summary>
    /// One option of the print menu: its text and image, whether settings show it, and the action
    /// that opens its screen.
    /// </summary>
    public class MenuOptionModel : PropertyChangedBase
    {
        private bool _isVisible = true;

        public MenuOptionModel(Action action, TorrimexMenuOption option, string text, string image)
        {
            Id = option.GetValue();
            Text = text;
            Image = image;
            Command = new RelayCommand(_ => action());
        }

        /// <summary>
        /// The option's value, matched against the saved PrintMenuOption Ids.
        /// </summary>
        public int Id { get; }

        public string Text { get; }

        /// <summary>
        /// The pack path of the option's image.
        /// </summary>
        public string Image { get; }

        /// <summary>
        /// Runs the option's action.
        /// </summary>
        public ICommand Command { get; }

        /// <summary>
        /// Shown unless settings turned the option off.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }
    }
}
