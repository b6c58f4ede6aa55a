/*
 * Abstract base for cached rows holding an entity as JSON with its relative URI, insert and
 * last-send times and a resend counter; only subclasses can construct it.
 */
using System;
using Melvetor.Squid.Contract.Model;

namespace Torrimex.Client.Model.Model
{
    public abstract class SqliteCacheEntity : SqLiteDbEntity
    {
        public string EntityJson { get; set; }

        public DateTime InsertTimeStamp { get; set; }

        public DateTime LastSendTimeStamp { get; set; }
            
        public int ResendAttempts { get; set; }
            
        public string RelativeUri { get; set; }

        protected SqliteCacheEntity() {}
    }
}
