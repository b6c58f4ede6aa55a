namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// What a system template is generated for; values start at 1 as in the client model's copy.
    /// </summary>
    public enum SysTemplateFor
    {
        Device = 1,
        PortalRule = 2,
        Agent = 3
    }
}
