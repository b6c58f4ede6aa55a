using System;

namespace Melvetor.Squid.Contract.Services
{
    /// <summary>
    /// Provides a screen for a user to make a selection leading to callbacks based upon the chosen option
    /// </summary>
    public class UserDecisionOption
    {
        /// <summary>
        /// The display order of the selectable option
        /// </summary>
        public int Priority { get; private set; }
        /// <summary>
        /// Text to be displayed to denote that selection option
        /// </summary>
        public string OptionText { get; private set; }
        /// <summary>
        /// Action to be called if user selects the displayed option
        /// </summary>
        public Action CallbackAction { get; private set; }
        /// <summary>
        /// Creates a new user decision option
        /// </summary>
        /// <param name="priority"></param>
        /// <param name="optionText"></param>
        /// <param name="callbackAction"></param>
        public UserDecisionOption(int priority, string optionText, Action callbackAction)
        {
            // Priority is stored as given and not checked, so two options may share the same value
            // and negative numbers are allowed.
            Priority = priority;
            OptionText = optionText;
            // A null callback is stored without a check, so whatever runs the chosen option must
            // handle a missing action.
            CallbackAction = callbackAction;
        }
    }
}
