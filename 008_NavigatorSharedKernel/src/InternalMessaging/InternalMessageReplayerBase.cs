/*
 * Replays a stored domain event. ReplayMessage resolves the event's type from its stored type
 * name, deserializes the stored JSON into that type with Json.NET, and hands the object to the
 * subclass's ReplayAsync. Any exception along the way is logged with the raw type name, the raw
 * JSON and, when available, the event's organisation id. The exception is then reported as a false
 * result rather than rethrown.
 */
using MassTransit;
using Navigator.SharedKernel.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Navigator.SharedKernel.InternalMessaging
{
    /// <summary>
    /// When the source changes (Navigator) replaying the event mesasges will fail.
    /// Replay ALL if possible!
    /// </summary>
    public abstract class InternalMessageReplayerBase : IInternalMessageReplayer
    {
        private ILogger _logger;

        public InternalMessageReplayerBase(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Implementation should call its consumer ProcessMessage() method
        /// </summary>
        protected abstract Task<bool> ReplayAsync(Object eventMessage);

        public async Task<bool> ReplayMessage(ReplayDomainEventMessage message)
        {
            // Declared outside the try so that the catch can read OrganisationId from the event
            // when deserialization succeeded but the replay itself failed.
            object eventMessage = null;
            try
            {
                //dont pass NAV consumer in 'knownTypeInAssembly' as we dont know for sure its consumed there.
                var genericEventType = GetType(message.DomainEventType);

                eventMessage = JsonConvert.DeserializeObject(message.DomainEventDto, genericEventType);

                var replayResult = await ReplayAsync(eventMessage);
                return replayResult;
            }
            catch (Exception ex)
            {
                _logger.Log($"Error replyaing Integraton message for type '{message.DomainEventType}' => '{message.DomainEventDto}'", ex, (eventMessage as IDomainEvent)?.OrganisationId);
            }

            return false;
        }

        /// <summary>
        /// Tries Type.GetType first, which finds a plain name only in the calling assembly or the
        /// core library. Otherwise it needs an assembly-qualified name. The method then asks each
        /// candidate assembly in turn and returns null when none has the name.
        /// </summary>
        protected Type GetType(String typeName, Type knownTypeInAssembly = null)
        {
            string typeNameClean = typeName;
            
            // try getting it straight up first
            var triedToGetFromHere = Type.GetType(typeNameClean);
            if (triedToGetFromHere != null)
            {
                return triedToGetFromHere;
            }

            var assemblies = new List<Assembly>();

            if (knownTypeInAssembly != null)
            {
                assemblies.Add(knownTypeInAssembly.Assembly);
            }
            else
            {
                // Without a known type, every assembly currently loaded in the AppDomain is
                // searched and the first one holding the name wins. Assemblies not yet loaded are
                // not seen.
                assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            }

            foreach (var assembly in assemblies)
            {
                triedToGetFromHere = assembly.GetType(typeNameClean);

                if (triedToGetFromHere != null)
                {
                    return triedToGetFromHere;
                }
            }

            return null;
        }
    }
}
