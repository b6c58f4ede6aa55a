namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Severity of a logged message, from trivial up to show-stopper.
    /// </summary>
    public enum LogErrorLevel
    {
        Trivial,
        Minor,
        Major,
        Critical,
        ShowStopper
    }
}
