/*
 * Wraps a menu option as a numeric Id, a display Name and a selection flag.
 */
using Torrimex.Print.PrinterApi.Enums;

namespace Torrimex.Print.PrinterApi.Model
{
    public class PrintMenuOption
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// A null option gives Id 0 and a null Name instead of throwing.
        /// </summary>
        public PrintMenuOption(TorrimexMenuOption menuOption, bool isSelected)
        {
            Id = menuOption?.GetValue() ?? 0;
            Name = menuOption?.ToString();
            IsSelected = isSelected;
        }
    }
}
