using System;
using System.Threading.Tasks;
using Torrimex.Client.EventArgs;
namespace Torrimex.Client.Contract.Service
{
    /// <summary>
    /// Keeps the offline database in shape by running optimisation now or on a schedule, and can
    /// delete it. Listeners learn of each run through the two events.
    /// </summary>
    public interface IOfflineDatabaseMaintenanceService
    {
        /// <summary>
        /// Raised when a maintenance run begins, so callers can hold back database work until it
        /// completes.
        /// </summary>
        event EventHandler<OfflineDatabaseMaintenanceEventArgs> MaintenanceStarted;

        event EventHandler<OfflineDatabaseMaintenanceEventArgs> MaintenanceCompleted;

        /// <summary>
        /// Vacuum and Analyse offline database
        /// </summary>
        /// <returns>Whether optimisation succeeded</returns>
        Task<bool> RunOptimizationNow();

        /// <summary>
        /// Vacuum and Analyse offline database at scheduled intervals
        /// </summary>
        /// <returns>Whether optimisation succeeded</returns>
        Task<bool> RunScheduledOptimization();

        /// <summary>
        /// Cancel any further optimisation runs
        /// </summary>
        void StopScheduledOptimization();

        /// <summary>
        /// Delete offline database (drop tables).
        /// </summary>
        /// <returns>Whether deletion succeeded</returns>
        Task<bool> DeleteOfflineDatabase();
    }
}
