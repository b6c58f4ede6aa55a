using Melvetor.Squid.Messaging.Messages;

namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Sent through the messenger to ask the shell to open a modal dialog.
    /// </summary>
    public class ShowDialogMessage : MelvetorMessage
    {
        public ShowDialogMessage(Dialog dialog)
        {
            Dialog = dialog;
        }

        /// <summary>
        /// The dialog to open.
        /// </summary>
        public Dialog Dialog { get; }
    }
}
