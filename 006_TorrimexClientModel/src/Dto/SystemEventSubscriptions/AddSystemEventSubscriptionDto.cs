/*
 * Builds subscription requests through two static factories, since the parameterless constructor
 * is private. The generic factory turns a typed filter expression into text with ToString, the
 * other takes the filter text as given. SetFilter replaces the filter afterwards and returns the
 * same object, so calls can be chained.
 */
using Torrimex.Client.Model.Conversion;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;

namespace Torrimex.Client.Model.Dto.SystemEventSubscriptions
{
    public class AddSystemEventSubscriptionDto
    {
        public Guid SubscriberId { get; set; }
        public string Name { get; set; }

        [JsonProperty(ItemConverterType = typeof(TolerantStringEnumConverter))]
        public SystemEventType EventType { get; set; }
        public string Filter { get; set; }
        public bool AutoDelete { get; set; }

        private AddSystemEventSubscriptionDto() { }

        public static AddSystemEventSubscriptionDto NewSubscription<T>(
            Guid subscriberId,
            SystemEventType messageType,
            string name = null,
            bool autoDelete = false,
            Expression<Func<T, bool>> filterExpression = null)
        {
            // A null filterExpression leaves Filter null; otherwise, for example, x => x.IsActive
            // is stored as the text "x => x.IsActive".
            return new AddSystemEventSubscriptionDto
            {
                SubscriberId = subscriberId,
                EventType = messageType,
                Name = name,
                AutoDelete = autoDelete,
                Filter = filterExpression?.ToString()
            };
        }

        public static AddSystemEventSubscriptionDto NewSubscription(
            Guid subscriberId,
            SystemEventType messageType,
            string name = null,
            bool autoDelete = false,
            string filterExpression = null)
        {
            return new AddSystemEventSubscriptionDto
            {
                SubscriberId = subscriberId,
                EventType = messageType,
                Name = name,
                AutoDelete = autoDelete,
                Filter = filterExpression
            };
        }

        public AddSystemEventSubscriptionDto SetFilter<T>(Expression<Func<T, bool>> filterExpression)
        {
            // Unlike the factories, this does not check for null, so a null expression throws a
            // NullReferenceException.
            Filter = filterExpression.ToString();
            return this;
        }
    }
}
