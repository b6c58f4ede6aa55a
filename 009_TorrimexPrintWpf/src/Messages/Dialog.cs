namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Used for showing Modal Dialog names
    /// </summary>
    public enum Dialog
    {
        /// <summary>
        /// Settings is the only modal dialog named here.
        /// </summary>
        Settings
    }
}
