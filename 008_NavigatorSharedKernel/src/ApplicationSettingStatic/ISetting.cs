namespace Navigator.SharedKernel.ApplicationSettingStatic
{
    /// <summary>
    /// Marks an application settings section.
    /// </summary>
    public interface ISetting
    {
    }
}
