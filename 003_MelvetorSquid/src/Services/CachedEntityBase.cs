/*
 * Lets a SQLite row carry any class by keeping the entity as a JSON string column, with the typed
 * Entity property as a cached, unmapped view over that JSON. New instances start with a resend
 * count of 1 and both timestamps set to the current UTC time.
 */
using System;
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Lite.Utilities;
using SQLite;

namespace Melvetor.Squid.Services
{
    public abstract class CachedEntityBase<TEntity> : ICachedEntity<TEntity>
        where TEntity : class
    {
        private TEntity _entity;

        [Ignore]
        public TEntity Entity
        {
            get
            {
                // Deserialises only on first read after construction, so a row loaded from the
                // table turns its JSON into an object once.
                if (_entity == null && !string.IsNullOrEmpty(EntityJson))
                {
                    _entity = NewtonsoftSerialiser.Current.DeserializeObject<TEntity>(EntityJson);
                }

                return _entity;
            }
            set
            {
                // A reference comparison, so assigning the same instance again does not
                // re-serialise it.
                if (_entity != value)
                {
                    _entity = value;
                    if (value != null)
                    {
                        EntityJson = NewtonsoftSerialiser.Current.SerializeObject(_entity);
                    }
                    else
                    {
                        EntityJson = null;
                    }
                }
            }
        }

        [PrimaryKey] [AutoIncrement] public int Id { get; set; }

        public string EntityJson { get; set; }

        public DateTimeOffset InsertUtcTimeStamp { get; set; }
        public DateTimeOffset LastSendUtcTimeStamp { get; set; }

        public int ResendAttempts { get; set; }

        /// <summary>
        /// Only the JSON is stored here, and _entity stays null until Entity is first read.
        /// </summary>
        public CachedEntityBase(TEntity entity) : this()
        {
            EntityJson = NewtonsoftSerialiser.Current.SerializeObject(entity);
        }

        public CachedEntityBase()
        {
            ResendAttempts = 1;
            InsertUtcTimeStamp = DateTimeOffset.UtcNow;
            LastSendUtcTimeStamp = DateTimeOffset.UtcNow;
        }
    }
}
