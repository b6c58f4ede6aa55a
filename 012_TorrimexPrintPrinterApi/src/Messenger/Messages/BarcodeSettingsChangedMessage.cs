/*
 * Message without payload, signalling that barcode scanner settings changed.
 */
using Melvetor.Squid.Messaging.Messages;

namespace Torrimex.Print.PrinterApi.Messenger.Messages
{
    public class BarcodeSettingsChangedMessage : MelvetorMessage
    {
        public BarcodeSettingsChangedMessage() { }
    }
}
