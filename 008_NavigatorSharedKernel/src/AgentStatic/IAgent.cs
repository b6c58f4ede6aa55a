namespace Navigator.SharedKernel.AgentStatic
{
    /// <summary>
    /// Marks an agent type's settings class.
    /// </summary>
    public interface IAgent
    {
    }
}
