/*
 * Integration event that lists collection-item movements, each as a collection, item and movement
 * id triple, along with the agents meant to receive it.
 */
using System;
using System.Collections.Generic;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Interfaces;
using Newtonsoft.Json;

namespace Navigator.SharedKernel.Events
{
    public class CollectionItemMovementEvent : SystemEventBase, IIntegrationDomainEvent
    {
        /// <summary>
        /// The constructor passes a null background task id and leaves both lists null, so callers
        /// must assign ListenerAgents and EntityIds before adding to them.
        /// </summary>
        public CollectionItemMovementEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType)
        : base(id, organisationId, sourceId, sourceType, null)
        {
        }
        
        public IList<Guid> ListenerAgents { get; set; }
        public IList<CollectionItemPair> EntityIds { get; set; }
    }

    public class CollectionItemPair
    {
        public Guid CollectionId { get; set; }
        public Guid ItemId { get; set; }
        
        public Guid ItemMovementId { get; set; }

        /// <summary>
        /// Serializes the pair with Newtonsoft into a JSON object holding CollectionId, ItemId and
        /// ItemMovementId.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
