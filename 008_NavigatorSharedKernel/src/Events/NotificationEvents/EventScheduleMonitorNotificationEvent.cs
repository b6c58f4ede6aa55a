/*
 * Carries one schedule monitor alert as a domain event with a newly generated Id. The public
 * constructor fills only the base fields; the static factory sets the alert, schedule, entity and
 * timing values, whose setters are private. AlertId has a public setter, and ChangeType starts as
 * ScheduleMonitor.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Navigator.SharedKernel.Events.NotificationEvents
{
    public class EventScheduleMonitorNotificationEvent : DomainEventBase
    {
        public Guid AlertId { get; set; }

        /// <summary>
        /// StringEnumConverter writes this value to JSON as the enum name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DomainEventAlertType ChangeType { get; private set; } = DomainEventAlertType.ScheduleMonitor;

        public string AlertState { get; private set; }

        public DateTime LastUpdated { get; private set; }

        public bool Acknowledged { get; private set; }

        public Guid ScheduleId { get; private set; }

        public string ScheduleName { get; private set; }

        public Guid EntityId { get; private set; }

        public string EntityName { get; private set; }

        /// <summary>
        /// This is nullable, so an alert can be raised without an elapsed time.
        /// </summary>
        public int? MinutesSinceEvent { get; private set; }

        /// <summary>
        /// Each instance gets Guid.NewGuid() as its event Id, and no constructor here accepts an
        /// existing Id.
        /// </summary>
        public EventScheduleMonitorNotificationEvent(Guid organisationId, Guid? sourceId, SourceType sourceType) : base(Guid.NewGuid(), organisationId, sourceId, sourceType)
        {
        }

        public static EventScheduleMonitorNotificationEvent GetEventScheduleMonitorNotificationEvent(Guid organisationId, Guid? sourceId, SourceType sourceType, Guid alertId, Guid scheduleId, string scheduleName,  Guid entityId, string entityName, string alertState, DateTime lastUpdated, bool acknowledged, int? minutesSinceEvent)
        {
            return new EventScheduleMonitorNotificationEvent(organisationId, sourceId, sourceType)
            {
                AlertId = alertId,
                ScheduleId = scheduleId,
                ScheduleName = scheduleName,
                EntityId = entityId,
                EntityName = entityName,
                AlertState = alertState,
                LastUpdated = lastUpdated,
                Acknowledged = acknowledged,
                MinutesSinceEvent = minutesSinceEvent
            };
        }
    }
}
