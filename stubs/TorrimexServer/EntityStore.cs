// Stand-in for the Torrimex server (not here): the in-memory data, one set of JSON objects keyed
// by Id per entity kind.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace TorrimexServer
{
    /// <summary>
    /// Entity sets by name (case-insensitive). Callers get copies, so handlers never share nodes.
    /// </summary>
    public class EntityStore
    {
        private readonly Dictionary<string, EntitySet> _sets = new Dictionary<string, EntitySet>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The set of the given name, made on first use.
        /// </summary>
        public EntitySet this[string name]
        {
            get
            {
                lock (_sets)
                {
                    if (!_sets.TryGetValue(name, out var set))
                    {
                        set = new EntitySet();
                        _sets[name] = set;
                    }

                    return set;
                }
            }
        }
    }

    /// <summary>
    /// One entity set; each object carries Id, DateCreated, DateLastModified and EntityVersionNo.
    /// Deletions are remembered with their time for the GetDeleted routes.
    /// </summary>
    public class EntitySet
    {
        private readonly Dictionary<Guid, JsonObject> _items = new Dictionary<Guid, JsonObject>();
        private readonly Dictionary<Guid, DateTimeOffset> _deleted = new Dictionary<Guid, DateTimeOffset>();

        /// <summary>
        /// Copies of all entities in insertion order.
        /// </summary>
        public List<JsonObject> All()
        {
            lock (_items)
            {
                return _items.Values.Select(Copy).ToList();
            }
        }

        public JsonObject Get(Guid id)
        {
            lock (_items)
            {
                return _items.TryGetValue(id, out var item) ? Copy(item) : null;
            }
        }

        /// <summary>
        /// Adds the entity, giving it a new Id when it has none, and returns the stored copy.
        /// </summary>
        public JsonObject Add(JsonObject entity, Guid? userId = null)
        {
            var item = Normalise(entity);
            var id = IdOf(item);
            if (id == Guid.Empty)
            {
                id = Guid.NewGuid();
            }

            var now = DateTimeOffset.UtcNow;
            item["Id"] = id;
            item["DateCreated"] = now;
            item["DateLastModified"] = now;
            item["EntityVersionNo"] = 1;
            item["CreatedByUserId"] = userId;
            item["LastModifiedByUserId"] = userId;
            item = Normalise(item);
            lock (_items)
            {
                _items[id] = item;
                _deleted.Remove(id);
                return Copy(item);
            }
        }

        /// <summary>
        /// Merges the given properties into the entity with that Id; null when there is none.
        /// </summary>
        public JsonObject Update(Guid id, JsonObject changes, Guid? userId = null)
        {
            lock (_items)
            {
                if (!_items.TryGetValue(id, out var item))
                {
                    return null;
                }

                foreach (var change in Normalise(changes).ToList())
                {
                    var key = item.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, change.Key, StringComparison.OrdinalIgnoreCase)) ?? change.Key;
                    if (key == "Id" || key == "DateCreated" || key == "CreatedByUserId")
                    {
                        continue;
                    }

                    item[key] = change.Value?.DeepClone();
                }

                item["DateLastModified"] = DateTimeOffset.UtcNow;
                item["EntityVersionNo"] = (long.TryParse(item["EntityVersionNo"]?.ToString(), out var version) ? version : 0) + 1;
                item["LastModifiedByUserId"] = userId;
                _items[id] = Normalise(item);
                return Copy(_items[id]);
            }
        }

        public bool Remove(Guid id)
        {
            lock (_items)
            {
                if (!_items.Remove(id))
                {
                    return false;
                }

                _deleted[id] = DateTimeOffset.UtcNow;
                return true;
            }
        }

        /// <summary>
        /// Ids deleted at or after the given time (all when null).
        /// </summary>
        public List<Guid> DeletedSince(DateTimeOffset? since)
        {
            lock (_items)
            {
                return _deleted.Where(d => since == null || d.Value >= since).Select(d => d.Key).ToList();
            }
        }

        /// <summary>
        /// The Id property of an entity, or Guid.Empty.
        /// </summary>
        public static Guid IdOf(JsonObject entity) =>
            Guid.TryParse(ODataQuery.GetProperty(entity, "Id")?.ToJsonString().Trim('"'), out var id) ? id : Guid.Empty;

        private static JsonObject Copy(JsonObject item) => (JsonObject)item.DeepClone();

        /// <summary>
        /// A copy read back from its JSON text, so every value is plain JSON (strings, numbers).
        /// </summary>
        private static JsonObject Normalise(JsonObject item) =>
            (JsonObject)JsonNode.Parse(item.ToJsonString(), new JsonNodeOptions { PropertyNameCaseInsensitive = true });
    }
}
