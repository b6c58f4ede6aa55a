/*
 * Tests of the Melvetor messenger extensions. Any object registers handlers per message type; Send
 * delivers at once to the handlers of that exact type, and SendAsync delivers later. Unregister
 * removes all of a registrant's handlers, or only those for one type.
 */
using System.Collections.Generic;
using System.Threading;
using Melvetor.Squid.Messaging.Messages;
using Melvetor.Squid.Messaging.Registration;
using Xunit;

namespace Foundation.Tests
{
    public class MessengerTests
    {
        private class PingMessage : MelvetorMessage
        {
            public int Number { get; set; }
        }

        [Fact]
        public void RegisteredHandlersReceiveMessages_UntilUnregistered()
        {
            var registrant = new object();
            var received = new List<int>();
            var plainCalls = 0;
            // Handlers are keyed by the registrant object, which Unregister uses to find them.
            registrant.Register<PingMessage>(m => received.Add(m.Number));
            // This overload takes a filter and an action without parameters; of the pings sent,
            // only Number 2 passes the filter.
            registrant.Register<PingMessage>(m => m.Number > 1, () => plainCalls++);

            new PingMessage { Number = 1 }.Send();
            new PingMessage { Number = 2 }.Send();
            // A subscriber of another message type is not called.
            new ApplicationPausedMessage().Send();

            // Send delivers synchronously, so the results are checked right after it.
            Assert.Equal(new[] { 1, 2 }, received);
            Assert.Equal(1, plainCalls);

            registrant.Unregister();
            new PingMessage { Number = 3 }.Send();
            Assert.Equal(new[] { 1, 2 }, received);
        }

        [Fact]
        public void UnregisterOfOneTypeKeepsTheOthers_AndSendAsyncDelivers()
        {
            var registrant = new object();
            var pings = 0;
            using (var resumed = new ManualResetEventSlim())
            {
                registrant.Register<PingMessage>(() => pings++);
                registrant.Register<ApplicationResumedMessage>(() => resumed.Set());

                // Removes only the ping handler; the resumed handler stays.
                registrant.Unregister<PingMessage>();
                new PingMessage().Send();
                new ApplicationResumedMessage().SendAsync();

                // SendAsync delivers off the calling thread, so the test waits up to 5 s for it.
                Assert.True(resumed.Wait(5000));
                Assert.Equal(0, pings);
                // Unregistering before the event is disposed keeps a later resumed message from
                // calling Set on a disposed object.
                registrant.Unregister();
            }
        }
    }
}
