using System;
using System.Threading.Tasks;
using Melvetor.Squid.Messaging.Messages;
using Melvetor.Squid.Messaging.Registration;

namespace Examples
{
    /// <summary>
    /// Melvetor.Squid.Messaging: a message sent through the in-process messenger reaches the
    /// handler registered for its type, until the handler is unregistered.
    /// </summary>
    public static class MessagingExample
    {
        /// <summary>
        /// Sent when a label has been printed.
        /// </summary>
        public class LabelPrintedMessage : MelvetorMessage
        {
            public string TagNumber { get; set; }
        }

        public static Task RunAsync()
        {
            var printMonitor = new object();
            var received = 0;
            printMonitor.Register<LabelPrintedMessage>(m =>
            {
                received++;
                Console.WriteLine($"Handler got LabelPrintedMessage for tag {m.TagNumber}");
            });

            new LabelPrintedMessage { TagNumber = "3034257BF40C0E4000001A85" }.Send();
            new LabelPrintedMessage { TagNumber = "3034257BF40C0E4000001A86" }.Send();

            printMonitor.Unregister();
            new LabelPrintedMessage { TagNumber = "3034257BF40C0E4000001A87" }.Send();
            Console.WriteLine($"Handled {received} messages; the one sent after Unregister was not delivered");
            return Task.CompletedTask;
        }
    }
}
