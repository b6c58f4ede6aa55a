// Stand-in for SQLiteNetExtensions, which is not served: only what the project calls, over
// sqlite-net.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    /// <summary>
    /// The *WithChildren reads and writes: [TextBlob] properties are written to and read from their
    /// text property around the plain sqlite-net call.
    /// </summary>
    public static class SQLiteExtensions
    {
        /// <summary>
        /// Fills the element's [TextBlob] properties from their stored text.
        /// </summary>
        public static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false)
        {
            foreach (var (blob, text) in TextBlobs(element.GetType()))
            {
                var json = (string)text.GetValue(element);
                blob.SetValue(element, json == null ? null : JsonConvert.DeserializeObject(json, blob.PropertyType));
            }
        }

        /// <summary>
        /// The row with the primary key, with its children; throws when there is none.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        /// <summary>
        /// The rows matching the filter (all rows when null), each with its children.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var elements = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var element in elements)
            {
                conn.GetChildren(element, recursive);
            }

            return elements;
        }

        /// <summary>
        /// Stores the children's text, then inserts the element.
        /// </summary>
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            WriteTextBlobs(element);
            conn.Insert(element);
        }

        /// <summary>
        /// Stores the children's text, then inserts or replaces the element.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            WriteTextBlobs(element);
            conn.InsertOrReplace(element);
        }

        /// <summary>
        /// Stores the children's text, then updates the element.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            WriteTextBlobs(element);
            conn.Update(element);
        }

        /// <summary>
        /// Deletes the element; a [TextBlob] child lives in the element's own row, so it goes with
        /// it.
        /// </summary>
        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            conn.Delete(element);
        }

        private static void WriteTextBlobs(object element)
        {
            foreach (var (blob, text) in TextBlobs(element.GetType()))
            {
                var value = blob.GetValue(element);
                text.SetValue(element, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        private static IEnumerable<(PropertyInfo Blob, PropertyInfo Text)> TextBlobs(Type type)
        {
            foreach (var property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<TextBlobAttribute>(true);
                if (attribute != null)
                {
                    yield return (property, type.GetProperty(attribute.TextProperty));
                }
            }
        }
    }
}
