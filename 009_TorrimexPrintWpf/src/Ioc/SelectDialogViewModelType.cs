/*
 * Selects which kind of select dialog to create; it has a single value, Places.
 */
using Torrimex.Client.Model;

namespace Torrimex.Print.Wpf.Ioc
{
    public enum SelectDialogViewModelType : int
    {
        Places = 0
    }
}
