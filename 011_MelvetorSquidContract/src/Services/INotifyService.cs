using Melvetor.Squid.Contract.Model;
using System;
using System.Collections.Generic;

namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// Service used to toast notifications and also show decision prompts to the user
	/// </summary>
	public interface INotifyService
    {
		/// <summary>
		/// Shows a notification pop-upto the user
		/// </summary>
		/// <param name="notification"></param>
		void PushNotification(IPushNotification notification);

		/// <summary>
		/// Removes a Notification based upon it's unique Id
		/// </summary>
		/// <param name="NotificationId"></param>
		void RemoveNotification(Guid NotificationId);

		/// <summary>
		/// Notifies the user on the status of a message
		/// </summary>
		/// <param name="notification"></param>
		void Toast(IToastNotification notification);

		/// <summary>
		/// Notifies the user on the status of a message
		/// </summary>
		/// <param name="shortMessage"></param>
		/// <param name="longToast"></param>
		void Toast(string shortMessage, bool longToast = false);

		/// <summary>
		/// Prompts the user with a question and up to three answers, executing the callback of the chosen answer
		/// </summary>
		/// <param name="title">The title of the notification</param>
		/// <param name="question">A question to prompt the user with</param>
		/// <param name="positiveAnswer">An option with a positive result</param>
		/// <param name="positiveCallback">the callback to execute if the user selects the positive answer</param>
		/// <param name="negativeAnswer">An option with a negative result</param>
		/// <param name="negativeCallback">the callback to execute if the user selects the negative answer</param>
		/// <param name="neutralAnswer">An option with a neutral result</param>
		/// <param name="neutralCallback">the callback to execute if the user selects the neutral answer</param>
		void UserDecision(string title, string question, string positiveAnswer, Action positiveCallback, string negativeAnswer = null, Action negativeCallback = null, string neutralAnswer = null, Action neutralCallback = null);

		/// <summary>
		/// Prompts the user with a decision.  This version allows you to send
		/// a string array of answers and also an action array of callbacks
		/// </summary>
		/// <param name="title">The title of the notification</param>
		/// <param name="answers">answers to present the user with</param>
		/// <param name="callbacks">callbacks to perform dependant on the answer</param>
		void UserDecision(string title, string[] answers, Action[] callbacks);

		/// <summary>
		/// Prompts the user with a decision between a list of options, each holding its own callback
		/// </summary>
		/// <param name="title">The title of the notification</param>
		/// <param name="options">options to present the user with</param>
		void UserDecision(string title, IList<UserDecisionOption> options);
	}
}
