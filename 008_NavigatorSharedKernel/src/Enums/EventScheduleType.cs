/*
 * Periodic is 0 and the default, followed by Single 1 and Recurring 2.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum EventScheduleType
    {
        Periodic = 0,
        Single,
        Recurring
    }
}
