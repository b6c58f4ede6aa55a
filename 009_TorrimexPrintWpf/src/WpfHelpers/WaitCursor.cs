using System;
using System.Windows.Input;

namespace Torrimex.Print.Wpf.WpfHelpers
{
    /// <summary>
    /// Shows the wait cursor over the application until disposed, then restores the cursor it
    /// replaced. Create it on the UI thread.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previousCursor;

        public WaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
