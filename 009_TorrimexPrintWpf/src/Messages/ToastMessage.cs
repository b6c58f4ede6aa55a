using Torrimex.Print.Wpf.Model;

namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Asks for a toast notification.
    /// </summary>
    public class ToastMessage
    {
        public ToastType Type { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }
}
