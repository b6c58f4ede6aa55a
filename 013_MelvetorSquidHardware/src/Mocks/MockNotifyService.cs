/*
 * Implements INotifyService with methods that do nothing: push, toast and removal calls are
 * dropped and no user decision is shown.
 */
namespace Melvetor.Squid.Hardware.Mocks
{
    using Melvetor.Squid.Contract.Model;
    using Melvetor.Squid.Contract.Services;
    using System;
    using System.Collections.Generic;

    public class MockNotifyService : INotifyService
    {
        public void PushNotification(IPushNotification notification) { }
        public void RemoveNotification(Guid NotificationId) { }
        public void Toast(IToastNotification notification) { }
        public void Toast(string shortMessage, bool longToast = false) { }

        /// <summary>
        /// None of the supplied callbacks, positive, negative or neutral, is ever invoked; the same
        /// holds for the two overloads below.
        /// </summary>
        public void UserDecision(string title, string question, string positiveAnswer, Action positiveCallback, string negativeAnswer = null, Action negativeCallback = null, string neutralAnswer = null, Action neutralCallback = null)
        {
            return;
        }

        public void UserDecision(string title, string[] answers, Action[] callbacks)
        {
            return;
        }

        public void UserDecision(string title, IList<UserDecisionOption> options)
        {
            return;
        }
    }
}
