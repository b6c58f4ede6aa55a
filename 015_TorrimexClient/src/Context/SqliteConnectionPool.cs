/*
 * Keeps one SQLite connection pool per connection string and hands out opened connections switched
 * to WAL journaling, each tracked with its own transaction semaphore. Callers get a pool from
 * SqliteDatabaseManager.GetConnectionPool, call GetConnection, and later ReleaseConnection;
 * BlockTransaction and ReleaseTransaction bracket work on a tracked connection so one holder
 * proceeds at a time. With a pool size of one, a single connection is created on first use and
 * reused; with larger sizes, a counting semaphore caps how many connections are out, and releasing
 * closes a tracked connection. Dispose marks the pool finalized and closes its connections, after
 * which GetConnection throws.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;

namespace Torrimex.Client.Context
{
    public static class SqliteDatabaseManager
    {
        /// <summary>
        /// Keyed by the exact connection string, so two different strings naming the same file get
        /// separate pools.
        /// </summary>
        static ConcurrentDictionary<string, SqliteConnectionPool> _pools = new ConcurrentDictionary<string, SqliteConnectionPool>();

        /// <summary>
        /// maxConnections only matters when the pool for this string is first created; later calls
        /// with another value get the existing pool unchanged.
        /// </summary>
        public static SqliteConnectionPool GetConnectionPool(string dbConnectionString, int maxConnections = 10)
        {
            SqliteConnectionPool pool;
            if (!_pools.TryGetValue(dbConnectionString, out pool) )
            {
                // Add a connection pool handler for the target DB
                pool = _pools.GetOrAdd(dbConnectionString, new SqliteConnectionPool(dbConnectionString, maxConnections));
            }
            return pool;
        }
    }

    public class SqliteConnectionPool
    {
        /// <summary>
        /// Optional; every call uses ?.Invoke, so leaving it null keeps the pool silent.
        /// </summary>
        public Action<string> Logger;

        readonly string _connectionString;

        bool _finalized { get; set; }
        /// <summary>
        /// Only ever incremented, so ids are not reused: after three acquire and release cycles the
        /// next connection gets id 3.
        /// </summary>
        int _connectionCount { get; set; }

        int _createdConnectionsMax { get { return PoolSize; } }

        readonly SemaphoreSlim _connectionLock;

        /// <summary>
        /// Keyed by the connection object itself; additions and removals are done under lock(Pool).
        /// </summary>
        Dictionary<DbConnection, TransactionLocker> Pool { get; set; }

        int PoolSize = 10;

        class TransactionLocker
        {
            public int ConnectionId { get; set; }
            int TransactionId { get; set; }

            public SemaphoreSlim Locker { get; set; } // for blocking other transactions while doing a transaction

            public TransactionLocker(int id)
            {
                ConnectionId = id;
                TransactionId = 0;
                Locker = new SemaphoreSlim(1, 1);
            }

            /// <summary>
            /// Returns the current id and, with plus, bumps it afterwards, so ReleaseTransaction
            /// logs 0 and the next BlockTransaction on that connection logs 1.
            /// </summary>
            public int GetTransactionId(bool plus = false)
            {
                int id = TransactionId;
                if(plus)
                    TransactionId += 1; // Increase the transaction ID for next usage

                return id;
            }
        }

        public SqliteConnectionPool(string connection, int maxConnections = 10)
        {
            PoolSize = maxConnections;
            _finalized = false;
                        
            _connectionCount = 0;           
            _connectionString = connection;            

            // Initial and maximum counts are both the pool size, so with 10 the first ten
            // GetConnection calls pass and the eleventh waits for a release.
            _connectionLock = new SemaphoreSlim(_createdConnectionsMax, _createdConnectionsMax);
            Pool = new Dictionary<DbConnection, TransactionLocker>(PoolSize);
        }

        public DbConnection GetConnection()
        {
            if (_finalized)
            {
                throw new OperationCanceledException("Connection pool was finalized.");
            }

            // Single-connection mode skips the semaphore and gives every caller the same
            // connection, so serializing work on it relies on BlockTransaction.
            if(_createdConnectionsMax == 1)
            {
                if(Pool.Count > 0)
                {
                    var pair = Pool.First();
                    return pair.Key;
                }
                else
                {
                    // No connection created, create a new one
                    var connection = CreateAndOpenConnection();
                    lock (Pool)
                    {
                        var id = _connectionCount++;
                        Pool.Add(connection, new TransactionLocker(id));
                        Logger?.Invoke($"New single connection #{id} added to Connection Pool");
                        return connection;
                    }
                }
            }
            else
            {
                // Asking concurrent connections, not so safe so far
                _connectionLock.Wait();

                // Checked again because Dispose may run while this thread was waiting for a slot.
                if (_finalized)
                {
                    throw new OperationCanceledException("Connection pool was finalized.");
                }

                DbConnection connection;
                try
                {
                    connection = CreateAndOpenConnection();
                }
                catch
                {
                    // Gives the slot back when opening fails, so a failed open does not
                    // permanently shrink capacity.
                    _connectionLock.Release();
                    throw;
                }
                lock (Pool)
                {
                    if (Pool.Count <= _createdConnectionsMax)
                    {
                        var id = _connectionCount++;
                        Pool.Add(connection, new TransactionLocker(id));
                        Logger?.Invoke($"New single connection #{id} added to Connection Pool");
                        return connection;
                    }

                    // A connection returned from this path is not in Pool, so the transaction
                    // methods ignore it and ReleaseConnection does not close it.
                    return connection;
                }
            }
        }

        public void ReleaseConnection(DbConnection connection)
        {
            if (connection == null) return;

            // After Dispose the pool no longer tracks anything, so the connection is just closed.
            if (_finalized)
            {
                // Closes and disposes the instance of the connection
                CloseAndDisposeConnection(connection);
                return;
            }

            // The one shared connection stays open for the next caller.
            if(_createdConnectionsMax == 1)
            {
                // Do not release the connection since the pool only have one connection
                return;
            }

            try
            {
                if (_createdConnectionsMax > 1)
                {
                    lock (Pool)
                    {
                        if (Pool.TryGetValue(connection, out var locker))
                        {
                            Pool.Remove(connection);
                            Logger?.Invoke($"Remove connection #{locker.ConnectionId} from Connection Pool");
                            CloseAndDisposeConnection(connection);
                        }
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Frees the caller's slot, but only while below the maximum, since releasing a
                // full SemaphoreSlim throws SemaphoreFullException.
                if (_connectionLock.CurrentCount < _createdConnectionsMax)
                {
                    _connectionLock.Release();
                }
            }
        }

        /// <summary>
        /// Closes all connections and removes from the pool
        /// </summary>
        public void ReleaseAllConnections()
        {
            lock (Pool)
            {
                foreach (var connPair in Pool)
                {
                    CloseAndDisposeConnection(connPair.Key);
                    Logger?.Invoke($"Remove connection #{connPair.Value.ConnectionId} from Connection Pool");

                    // One slot is returned per tracked connection, capped at the maximum for the
                    // same reason as in ReleaseConnection.
                    if (_connectionLock.CurrentCount < _createdConnectionsMax)
                    {
                        _connectionLock.Release();
                    }
                }

                Pool.Clear();
            }
        }

        /// <summary>
        /// Blocks the next transaction (semaphore) until the connection is release 
        /// </summary>
        public void BlockTransaction(DbConnection connection)
        {
            if (connection == null) return;

            bool found;
            TransactionLocker locker;
            lock (Pool)
            {
                // The Pool lock is dropped before waiting below, so other threads can still get
                // and release connections while this one blocks.
                found = Pool.TryGetValue(connection, out locker);
            }

            if (found)
            {
                Logger?.Invoke($"Blocked Transaction # {locker.GetTransactionId()} in Connection #{locker.ConnectionId}");
                // Blocks while another caller holds this connection's transaction; it continues
                // once ReleaseTransaction runs.
                locker.Locker.Wait();
            }
        }

        /// <summary>
        /// Releases the locked transaction (semaphore)
        /// </summary>
        public void ReleaseTransaction(DbConnection connection)
        {
            if (connection == null) return;

            bool found;
            TransactionLocker locker;
            lock (Pool)
            {
                found = Pool.TryGetValue(connection, out locker);
            }

            if (found)
            {
                Logger?.Invoke($"Released Transaction # {locker.GetTransactionId(true)} in Connection #{locker.ConnectionId}");
                // Guards against a release without a matching block, which would overfill the
                // one-slot semaphore and throw.
                if(locker.Locker.CurrentCount < 1)
                {
                    locker.Locker.Release();
                }
            }
        }

        public void Dispose()
        {
            _finalized = true;
            ReleaseAllConnections();
            Pool = null;
            Logger?.Invoke("Disposed Connection Pool");
        }

        private DbConnection CreateAndOpenConnection()
        {
            // A bare path such as data.db becomes Filename=data.db; a string already starting with
            // Filename= is used unchanged.
            var dataSource = !_connectionString.StartsWith("Filename=") ? ($"Filename={_connectionString}") : _connectionString;
            var conn = new SqliteConnection(dataSource);
            try
            {
            conn.Open();

            // Set a journal for multiple connections support
            var command = conn.CreateCommand();
            // WAL mode is stored in the database file, so running this on every open just
            // reasserts it.
            command.CommandText = "PRAGMA journal_mode = 'wal'";
            command.ExecuteNonQuery();
            }
            catch
            {
                conn.Dispose();
                throw;
            }
            
            return conn;
        }

        private void CloseAndDisposeConnection(DbConnection connection)
        {
            if (connection == null) return;

            // Only closes a connection that is not already closed, then always disposes it.
            if ((connection).State != ConnectionState.Closed)
            {
                connection.Close();
            }
            connection.Dispose();
        }
    }
}
