/*
 * Lets XAML attach a command to a data grid so that double-clicking the grid runs it. The change
 * callback subscribes to or unsubscribes from the grid's MouseDoubleClick event, and the shared
 * handler reads the command back from the grid when the click happens. It supports both the Xceed
 * DataGridControl and the WPF DataGrid. Any other element can store the value, but it never gets a
 * handler.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid;

namespace Torrimex.Print.Wpf.DependencyProps
{
    /// <summary>
    /// Provides dependency properties for use in commands.
    /// </summary>
    public static class Commands
    {
        #region DataGridDblClick
        /// <summary>
        /// The metadata callback runs on every value change. That is how setting the property in
        /// XAML wires up the event.
        /// </summary>
        public static readonly DependencyProperty DataGridDblClickProperty =
            DependencyProperty.RegisterAttached("DataGridDblClick", typeof(ICommand), typeof(Commands), new PropertyMetadata(AttachOrRemoveDataGridDoubleClickEvent));

        /// <summary>
        /// Gets the value of a data grid double click command property.
        /// </summary>
        /// <param name="obj">DependencyObject.</param>
        /// <returns></returns>
        public static ICommand GetDataGridDblClick(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(DataGridDblClickProperty);
        }

        /// <summary>
        /// Sets the value of a data grid double click command property.
        /// </summary>
        /// <param name="obj">DependencyObject. </param>
        /// <param name="value">New value.</param>
        public static void SetDataGridDblClick(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DataGridDblClickProperty, value);
        }

        /// <summary>
        /// The event is added only when the value goes from null to a command, and removed only
        /// when it goes back to null. Swapping one command for another keeps the single existing
        /// subscription. This works because the handler looks up the current command on each click.
        /// </summary>
        private static void AttachOrRemoveDataGridDoubleClickEvent(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is DataGridControl dataGrid)
            {
                ICommand command = (ICommand)args.NewValue;

                if (args.OldValue == null && args.NewValue != null)
                {
                    // The handler is a static method, so the -= below removes the same delegate
                    // that was added here.
                    dataGrid.MouseDoubleClick += ExecuteDataGridDoubleClick;
                }
                else if (args.OldValue != null && args.NewValue == null)
                {
                    dataGrid.MouseDoubleClick -= ExecuteDataGridDoubleClick;
                }
            }
            else if (obj is System.Windows.Controls.DataGrid dataGrid2)
            {
                ICommand command = (ICommand)args.NewValue;

                if (args.OldValue == null && args.NewValue != null)
                {
                    dataGrid2.MouseDoubleClick += ExecuteDataGridDoubleClick;
                }
                else if (args.OldValue != null && args.NewValue == null)
                {
                    dataGrid2.MouseDoubleClick -= ExecuteDataGridDoubleClick;
                }
            }
        }

        private static void ExecuteDataGridDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            DependencyObject obj = sender as DependencyObject;
            // The sender is the grid that carries the property, so its own value is read. This
            // lets one static handler serve every grid.
            ICommand command = (ICommand)obj.GetValue(DataGridDblClickProperty);

            if (command != null)
            {
                // The grid itself is the command parameter for both CanExecute and Execute. The
                // command runs only if CanExecute returns true.
                if (command.CanExecute(obj))
                {
                    command.Execute(obj);
                }
            }
        }
        #endregion
    }
}
