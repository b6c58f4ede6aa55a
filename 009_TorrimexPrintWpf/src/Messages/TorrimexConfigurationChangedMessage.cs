namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Tells that the settings were changed; receivers re-read them.
    /// </summary>
    public class TorrimexConfigurationChangedMessage
    {
    }
}
