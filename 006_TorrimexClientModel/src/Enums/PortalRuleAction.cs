/*
 * Rule actions with power-of-two values from 1 to 32, so each has its own bit.
 */
namespace Torrimex.Client.Model.Enums;

public enum PortalRuleAction
{
    MoveItems = 1,
    MovePersons = 2,
    ItemInEvent = 4,
    ItemOutEvent = 8,
    PersonInEvent = 16,
    PersonOutEvent = 32
}
