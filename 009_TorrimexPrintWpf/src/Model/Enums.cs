using System.ComponentModel;

namespace Torrimex.Print.Wpf.Model
{
    /// <summary>
    /// Clean is the resting state. ValidateBehavior acts only on Invalid, and then sets the value
    /// back to Clean.
    /// </summary>
    public enum UserInputStateType
    {
        /// <summary>
        /// Represents that no user attempt to either validate has been made yet
        /// </summary>
        Clean,

        /// <summary>
        /// Represent that the user's input was valid
        /// </summary>
        Valid,

        /// <summary>
        /// Represents that the user's input was invalid
        /// </summary>
        Invalid
    }

    /// <summary>
    /// Use for file handling after data imports have been done.
    /// </summary>
    public enum PostImportFileActionType
    {
        None,
        Delete,
        Move
    }

    /// <summary>
    /// Determines the type of notification going to the user
    /// </summary>
    public enum ToastType
    {
        /// <summary>
        /// Each Description text matches its member name.
        /// </summary>
        [Description("Warning")]
        Warning,

        [Description("Error")]
        Error,

        [Description("Information")]
        Information,

        [Description("Success")]
        Success
    }
}
