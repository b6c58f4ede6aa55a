/*
 * Alert sources are numbered 1 to 9. No member is 0, so a default value matches none of them.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum DomainEventAlertType
    {
        Agent = 1,
        Portal = 2,
        Device = 3,
        Antenna = 4,
        Sensor = 5,
        Actuator = 6,
        ItemMovement = 7,
        ScheduleMonitor = 8,
        Inventory = 9,
    }
}
