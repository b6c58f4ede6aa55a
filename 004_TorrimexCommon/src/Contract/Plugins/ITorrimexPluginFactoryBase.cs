/*
 * Contract for a source that returns its plugin instances of type T as a list.
 */
using System.Collections.Generic;

namespace Torrimex.Common.Contract.Plugins
{
    public interface ITorrimexPluginFactoryBase<T>
    {
        List<T> GetPlugins();
    }
}
