/*
 * Three actuator states with explicit values 0 to 2, so reordering the members keeps their
 * numbers.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum ActuatorStatus
    {
        Inactive = 0,
        Active = 1,
        Unknown = 2
    }
}
