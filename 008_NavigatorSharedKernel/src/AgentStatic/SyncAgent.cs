/*
 * Declares an agent class with five string properties, for users, places, categories, items and
 * orders, each null until it is set.
 */
namespace Navigator.SharedKernel.AgentStatic
{
    public class SyncAgent : IAgent
    {
        public string Users { get; set; }

        public string Places { get; set; }

        public string Categories { get; set; }

        public string Items { get; set; }

        public string Orders { get; set; }
    }
}
