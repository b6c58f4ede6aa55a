/*
 * Declares an agent class that implements IAgent and adds no members of its own.
 */
namespace Navigator.SharedKernel.AgentStatic
{
    public class ApiAccess : IAgent
    {
    }
}
