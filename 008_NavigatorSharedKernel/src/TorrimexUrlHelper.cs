/*
 * Builds absolute links of the form base/controller/action/id?query from route values. The
 * constructor cuts the request URI at its first "/api/" segment, or a trailing "/api", to get the
 * base. Link turns an anonymous object or dictionary into a case-insensitive
 * HttpRouteValueDictionary. Object property values are read through PropertyHelper, which compiles
 * one getter delegate per property and caches helpers per type in a static concurrent dictionary.
 * Controller, action and id are taken out of the dictionary, and the rest become escaped query
 * parameters.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Net.Http;
using System;

namespace Navigator.SharedKernel
{
    public class TorrimexUrlHelper
    {
        private HttpRequestMessage _message;
        private string _baseUri;

        public TorrimexUrlHelper(HttpRequestMessage Message)
        {
            _message = Message;

            // A null message gives an empty base, so links then start with "/controller".
            var uri = Message?.RequestUri.AbsoluteUri ?? string.Empty;
            if(uri.ToLower().Contains("/api/") || uri.ToLower().EndsWith("/api"))
            {
                uri = uri.Substring(0, uri.ToLower().Contains("/api/") ? uri.ToLower().IndexOf("/api/") + 1 : uri.ToLower().LastIndexOf("/api") + 1);
            }
            _baseUri = uri.TrimEnd('/');
        }

        public string Link(object routeValues)
        {
            // Keys compare ignoring case, so "controller", "Controller" and "CONTROLLER" are all
            // found by the lookups below.
            IDictionary<string, object> paths = new HttpRouteValueDictionary(routeValues);

            var controller = paths.FirstOrDefault(p => p.Key.Equals("Controller", StringComparison.CurrentCultureIgnoreCase));
            // Controller, action and id are each removed once read, so only the remaining entries
            // turn into query parameters. Removal is by key and value pair, which matches because
            // the pair was just read from this dictionary.
            paths.Remove(controller);

            var action = paths.FirstOrDefault(p => p.Key.Equals("Action", StringComparison.CurrentCultureIgnoreCase));
            paths.Remove(action);

            var pathId = paths.FirstOrDefault(p => p.Key.Equals("Id", StringComparison.CurrentCultureIgnoreCase));
            paths.Remove(pathId);

            string url = $"{_baseUri}/{controller.Value.ToString()}/{action.Value.ToString()}/{Uri.EscapeDataString(pathId.Value.ToString())}";

            if (paths.Count > 0) url += "?";
            // Keys and values are escaped and each is followed by "&". Parameters appear in the
            // dictionary's enumeration order.
            foreach (var item in paths)
            {
                url += $"{Uri.EscapeDataString(item.Key)}={Uri.EscapeDataString(item.Value.ToString())}&";
            }

            // Removes the last "&". With no extra values, neither "?" nor "&" is ever added.
            if (paths.Count > 0) url = url.TrimEnd('&');

            return url;
        }
        

        /// <summary>
        /// String-keyed dictionary with a case-insensitive comparer. Source keys that differ only
        /// in case make Add throw, because they collide here.
        /// </summary>
        internal class HttpRouteValueDictionary : Dictionary<string, object>
        {
            public HttpRouteValueDictionary() : base(StringComparer.OrdinalIgnoreCase)
            {
            }

            public HttpRouteValueDictionary(IDictionary<string, object> dictionary) : base(StringComparer.OrdinalIgnoreCase)
            {
                // A null source dictionary yields an empty result.
                if (dictionary == null)
                {
                    return;
                }

                foreach (var value in dictionary)
                {
                    Add(value.Key, value.Value);
                }
            }

            public HttpRouteValueDictionary(object values) : base(StringComparer.OrdinalIgnoreCase)
            {
                // An IDictionary<string, object> is copied entry by entry. Any other non-null
                // object, such as an anonymous type, adds one entry for each public, non-indexed,
                // readable instance property. Null yields an empty dictionary.
                if (values is IDictionary<string, object> dictionary)
                {
                    foreach (var value in dictionary)
                    {
                        Add(value.Key, value.Value);
                    }
                }
                else if (values != null)
                {
                    foreach (var helper in PropertyHelper.GetProperties(values))
                    {
                        Add(helper.Name, helper.GetValue(values));
                    }
                }
            }
        }

        

        internal class PropertyHelper
        {
            /// <summary>
            /// Delegate shape for calling a getter on a struct, whose instance methods take their
            /// receiver by reference.
            /// </summary>
            private delegate TValue ByRefFunc<TDeclaringType, TValue>(ref TDeclaringType arg);

            /// <summary>
            /// Helpers per runtime type, shared by all callers and threads for the life of the
            /// process.
            /// </summary>
            private static ConcurrentDictionary<Type, PropertyHelper[]> _reflectionCache = new ConcurrentDictionary<Type, PropertyHelper[]>();

            /// <summary>
            /// The open generic helper methods are found once by name. The string names must match
            /// the private methods below, or these fields end up null. Closing them over concrete
            /// types gives strongly typed calls behind an object-typed delegate.
            /// </summary>
            private static readonly MethodInfo _callPropertyGetterOpenGenericMethod =
            typeof(PropertyHelper).GetMethod("CallPropertyGetter", BindingFlags.NonPublic | BindingFlags.Static);

            private static readonly MethodInfo _callPropertyGetterByReferenceOpenGenericMethod =
                typeof(PropertyHelper).GetMethod("CallPropertyGetterByReference", BindingFlags.NonPublic | BindingFlags.Static);

            private static readonly MethodInfo _callPropertySetterOpenGenericMethod =
                typeof(PropertyHelper).GetMethod("CallPropertySetter", BindingFlags.NonPublic | BindingFlags.Static);


            /// <summary>
            /// Compiled getter that takes the instance as object and returns the property value
            /// boxed.
            /// </summary>
            private Func<object, object> _valueGetter;

            public PropertyHelper(PropertyInfo property)
            {
                this.Name = property.Name;
                _valueGetter = MakeFastPropertyGetter(property);
            }

            /// <summary>
            /// Builds a typed open delegate from the public setter, then binds it as the first
            /// argument of a closed CallPropertySetter. The result takes (instance, object value)
            /// and casts value to the property type. The class constraint lets TDeclaringType bind
            /// to the object parameter of CallPropertySetter.
            /// </summary>
            public static Action<TDeclaringType, object> MakeFastPropertySetter<TDeclaringType>(PropertyInfo propertyInfo) where TDeclaringType : class
            {
                MethodInfo setMethod = propertyInfo.GetSetMethod();
                Type typeInput = propertyInfo.ReflectedType;
                Type typeParameter = setMethod.GetParameters()[0].ParameterType;

                var propertySetterAsAction = setMethod.CreateDelegate(
                    typeof(Action<,>).MakeGenericType(typeInput, typeParameter));

                MethodInfo callPropertySetterClosedGenericMethod = _callPropertySetterOpenGenericMethod.MakeGenericMethod(
                    typeInput, typeParameter);

                var func = (Action<TDeclaringType, object>)Delegate.CreateDelegate(
                    typeof(Action<TDeclaringType, object>),
                    propertySetterAsAction,
                    callPropertySetterClosedGenericMethod);

                return func;
            }

            public virtual string Name { get; protected set; }
            
            public object GetValue(object instance)
            {
                return _valueGetter(instance);
            }

            public static PropertyHelper[] GetProperties(object instance)
            {
                // Uses the shared static cache and plain PropertyHelper construction.
                return GetProperties(instance, CreateInstance, _reflectionCache);
            }

            /// <summary>
            /// Turns the public getter into an open delegate typed on the declaring and return
            /// types. That delegate is bound as the first argument of a closed CallPropertyGetter
            /// or CallPropertyGetterByReference, which does the casting and boxing. The result is a
            /// Func&lt;object, object&gt;.
            /// </summary>
            public static Func<object, object> MakeFastPropertyGetter(PropertyInfo propertyInfo)
            {
                MethodInfo getMethod = propertyInfo.GetGetMethod();
                Type typeInput = getMethod.ReflectedType;
                Type typeOutput = getMethod.ReturnType;

                Delegate callPropertyGetterDelegate;
                // Value-type receivers go through ByRefFunc and CallPropertyGetterByReference, so
                // the getter runs against an unboxed local copy of the struct.
                if (typeInput.IsValueType)
                {
                    // For ref-structs we need to fetch the property by-reference; however, Reflection doesn't
                    // support this, so we work around by fetching a delegate.
                    var propertyGetterAsFunc = getMethod.CreateDelegate(
                        typeof(ByRefFunc<,>).MakeGenericType(typeInput, typeOutput));

                    var callPropertyGetterByReferenceClosedGenericMethod =
                        _callPropertyGetterByReferenceOpenGenericMethod.MakeGenericMethod(typeInput, typeOutput);

                    callPropertyGetterDelegate = Delegate.CreateDelegate(
                        typeof(Func<object, object>),
                        propertyGetterAsFunc,
                        callPropertyGetterByReferenceClosedGenericMethod);
                }
                else
                {
                    var propertyGetterAsFunc = getMethod.CreateDelegate(
                        typeof(Func<,>).MakeGenericType(typeInput, typeOutput));

                    var callPropertyGetterClosedGenericMethod =
                        _callPropertyGetterOpenGenericMethod.MakeGenericMethod(typeInput, typeOutput);

                    // Binding the typed getter as the first argument leaves a delegate whose only
                    // parameter is the object instance.
                    callPropertyGetterDelegate = Delegate.CreateDelegate(
                        typeof(Func<object, object>),
                        propertyGetterAsFunc,
                        callPropertyGetterClosedGenericMethod);
                }

                return (Func<object, object>)callPropertyGetterDelegate;
            }

            private static PropertyHelper CreateInstance(PropertyInfo property)
            {
                return new PropertyHelper(property);
            }

            private static object CallPropertyGetter<TDeclaringType, TValue>(Func<TDeclaringType, TValue> getter, object @this)
            {
                // Throws InvalidCastException when the instance is not of the declaring type.
                return getter((TDeclaringType)@this);
            }

            private static object CallPropertyGetterByReference<TDeclaringType, TValue>(
    ByRefFunc<TDeclaringType, TValue> getter,
    object @this)
            {
                // Unboxing copies the struct, so the getter sees a copy and the boxed instance is
                // left unchanged.
                var thisTyped = (TDeclaringType)@this;
                return getter(ref thisTyped);
            }

            private static void CallPropertySetter<TDeclaringType, TValue>(
                Action<TDeclaringType, TValue> setter,
                object @this,
                object value)
            {
                setter((TDeclaringType)@this, (TValue)value);
            }

            /// <summary>
            /// Returns the cached helpers for the instance's runtime type. On first use it builds
            /// them from public instance properties that have a get accessor and no index
            /// parameters, so an indexer is never read.
            /// </summary>
            protected static PropertyHelper[] GetProperties(object instance, Func<PropertyInfo, PropertyHelper> createPropertyHelper, ConcurrentDictionary<Type, PropertyHelper[]> cache)
            {
                // Using an array rather than IEnumerable, as targeted scenarios are already highly
                // optimized and don't benefit from the additional allocations of lazy sequences.
                var type = instance.GetType();

                if (!cache.TryGetValue(type, out PropertyHelper[] helpers))
                {
                    // We avoid loading indexed properties using the Where statement.
                    var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(prop => prop.GetIndexParameters().Length == 0 && prop.GetMethod != null);

                    var hps = new List<PropertyHelper>();

                    foreach (var property in properties)
                    {
                        var helper = createPropertyHelper(property);
                        hps.Add(helper);
                    }

                    helpers = hps.ToArray();

                    // Two threads can both miss and build. TryAdd keeps the first array, and the
                    // other thread still returns its own equivalent one.
                    cache.TryAdd(type, helpers);
                }

                return helpers;
            }

        }
    }
}
