using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Torrimex.Printer.State.Contract
{
    /// <summary>
    /// A persistent, lock-protected list of entries of type T. All operations are asynchronous and
    /// act on the first entry that the predicate matches.
    /// </summary>
    public interface IStateMachine<T>
    {
        #region Properties
        /// <summary>
        /// The folder holding the state file, exposed so callers can locate or inspect it.
        /// </summary>
        string FullDirPath { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Attempts to get the state entry based on the provided filter.
        /// If the state machine is not initialized, it is initialized internally.
        /// </summary>
        /// <param name="predicate">The filter condition which is delegate to the collection and the object is returned based on the outcome.</param>
        /// <returns>The resulting state entry.</returns>
        Task<T> GetState(Func<T, bool> predicate);


        /// <summary>
        /// Adds a state entry to the state collection. If not initialized, it is done internally.
        /// The collection is updated file.
        /// </summary>
        /// <param name="stateEntry"></param>
        /// <returns></returns>
        Task AddStateEntryAsync(T stateEntry);


        /// <summary>
        /// Adds or Updates the state entry to the state collection. If not initialized, it is done internally.
        /// The collection is updated file.
        /// </summary>
        /// <param name="predicate"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        Task AddOrUpdateStateEntryAsync(Func<T, bool> predicate, T newValue);


        /// <summary>
        /// Updates the entry with the object supplied.
        /// If it does not exist, a state entry will be added.
        /// </summary>
        /// <param name="predicate"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        Task UpdateStateEntryAsync(Func<T, bool> predicate, T newValue);

        
        /// <summary>
        /// Updates a state entry.
        /// Find the object within the collection
        /// Update the value and update the collection of the file.
        /// </summary>
        /// <param name="predicate"></param>
        /// <param name="propertyLambda"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        Task UpdateStateEntryAsync<TProperty>(Func<T, bool> predicate, System.Linq.Expressions.Expression<Func<T, TProperty>> propertyLambda, TProperty value);


        /// <summary>
        /// Removes the first state entry matching the filter and updates the file.
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        Task RemoveStateEntryAsync(Func<T, bool> predicate);

        /// <summary>
        /// Gets the entire collection.
        /// This is done by thread safe way.
        /// </summary>
        /// <returns></returns>
        Task<IList<T>> GetStateCollectionAsync();

        /// <summary>
        /// Gets the entire collection, blocking until it is loaded.
        /// </summary>
        IList<T> GetStateCollection();

        /// <summary>
        /// Sets the collection.
        /// This is done by thread safe way.
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        Task SetStateCollection(IList<T> collection);


        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        void DeleteStateMachine(string name);
        #endregion
    }
}
