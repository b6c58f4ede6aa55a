namespace Torrimex.Print.Wpf.Model
{
    /// <summary>
    /// What a message box shows: its title, text and button caption.
    /// </summary>
    public class TorrimexMessageBoxModel
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; } = "OK";
    }
}
