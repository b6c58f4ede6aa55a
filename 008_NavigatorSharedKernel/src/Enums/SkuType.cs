namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Same names and numbers as the client model's copy; Standard is 0.
    /// </summary>
    public enum SkuType
    {
        Standard,
        Kanban,
        VariablePercent,
        VariableQuantity,
    }
}
