/*
 * Keeps the local offline database compact by running VACUUM through a fresh TorrimexClientContext
 * and saving a RepoMaintenanceRecord with the UTC time of each successful run.
 * RunScheduledOptimization reads the newest record, vacuums at once if a run is due, then arms a
 * shared System.Timers.Timer for the time left in the configured interval. Each tick checks the
 * newest record again, may start a run in the background, and resets the timer to the full
 * interval. StopScheduledOptimization discards the timer, so scheduling resumes only after another
 * RunScheduledOptimization call.
 */
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.EventArgs;
using Torrimex.Client.Model.Model.Sync;
using Microsoft.EntityFrameworkCore;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace Torrimex.Client.Service
{
    public class OfflineDatabaseMaintenanceService : IOfflineDatabaseMaintenanceService
    {
        public event EventHandler<OfflineDatabaseMaintenanceEventArgs>? MaintenanceStarted;
        public event EventHandler<OfflineDatabaseMaintenanceEventArgs>? MaintenanceCompleted;

        private readonly IOfflineDbConfig _offlineDbConfig;
        private readonly ILogService _logService;
        private Timer? _maintenanceTimer = null;
        private TimeSpan? _databaseExpiryInterval = null;

        public OfflineDatabaseMaintenanceService(ILogService logService, IOfflineDbConfig offlineDbConfig)
        {
            _offlineDbConfig = offlineDbConfig;
            _logService = logService;
        }

        /// <summary>
        /// The configured connection string is passed to File.Delete as the file path; any
        /// exception is logged as critical and returned as false.
        /// </summary>
        public async Task<bool> DeleteOfflineDatabase()
        {
            try
            {
                var dbPath = _offlineDbConfig.DbConnectionString;

                File.Delete(dbPath);

                return true;
            }
            catch (Exception e)
            {
                _logService.LogMessage("Could not delete offline database file", ErrorLevel.Critical, e);
                return false;
            }
        }

        /// <summary>
        /// Started is raised before any work, but Completed only after the vacuum and the record
        /// are saved; a failure logs, returns false and leaves listeners with a Started and no
        /// Completed.
        /// </summary>
        public async Task<bool> RunOptimizationNow()
        {
            try
            {
                MaintenanceStarted?.Invoke(this, new OfflineDatabaseMaintenanceEventArgs { StartDateTime = DateTime.Now });

                using (var _context = new TorrimexClientContext(_offlineDbConfig))
                {
                    _context.Database.ExecuteSqlRaw("VACUUM;");

                    var newRecord = new RepoMaintenanceRecord
                    {
                        LastMaintenanceDate = DateTimeOffset.UtcNow
                    };

                    // This record is the only input the scheduler reads to decide when the next
                    // run is due, so without it every scheduled check would vacuum again.
                    _context.Add(newRecord);

                    await _context.SaveChangesAsync();
                }


                MaintenanceCompleted?.Invoke(this, new OfflineDatabaseMaintenanceEventArgs { StartDateTime = DateTime.Now });
                return true;
            }
            catch (Exception e)
            {
                _logService.LogMessage("Could not execute vacuum command on database", ErrorLevel.Critical, e);
                return false;
            }
        }

        public async Task<bool> RunScheduledOptimization()
        {
            try
            {
                using (var _context = new TorrimexClientContext(_offlineDbConfig))
                {
                    var lastMaintenanceRecord = _context.RepoMaintenanceRecords
                        .OrderByDescending(x => x.LastMaintenanceDate)
                        .FirstOrDefault();

                    // Starts as the full interval and is shortened only when the last run is
                    // recent. Example: interval 7 days, last run 2 days ago, so no vacuum runs now
                    // and the timer is set for 5 days.
                    TimeSpan timerInterval = _offlineDbConfig.MaintenanceInterval;

                    if (lastMaintenanceRecord is null)
                    {
                        await RunOptimizationNow();
                    }
                    else
                    {
                        var timeSinceLastMaintenance = DateTimeOffset.UtcNow - lastMaintenanceRecord.LastMaintenanceDate;

                        if (timeSinceLastMaintenance < timerInterval)
                        {
                            timerInterval = timerInterval - timeSinceLastMaintenance;
                        }
                        else
                        {
                            await RunOptimizationNow();
                        }
                    }

                    if(_maintenanceTimer is null)
                    {
                        _maintenanceTimer = new Timer(timerInterval.TotalMilliseconds);
                    }
                    else
                    {
                        _maintenanceTimer.Stop();
                        _maintenanceTimer.Interval = timerInterval.TotalMilliseconds;
                    }

                    // Removing before adding keeps exactly one handler attached when this method
                    // is called repeatedly on the same timer.
                    _maintenanceTimer.Elapsed -= _maintenanceTimer_Elapsed;
                    _maintenanceTimer.Elapsed += _maintenanceTimer_Elapsed;
                    _maintenanceTimer.Start();
                }

                return true;
            }
            catch (Exception e)
            {
                _logService.LogMessage("Could not execute schvacuum command on database", ErrorLevel.Critical, e);
                return false;
            }
        }

        /// <summary>
        /// With the field null, the next RunScheduledOptimization builds a new timer, and the tick
        /// handler skips its restart.
        /// </summary>
        public void StopScheduledOptimization()
        {
            _maintenanceTimer?.Stop();
            _maintenanceTimer = null;
        }

        private void _maintenanceTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            using (var _context = new TorrimexClientContext(_offlineDbConfig))
            {
                var lastMaintenanceDate = _context.RepoMaintenanceRecords
                        .OrderByDescending(x => x.LastMaintenanceDate)
                        .First();

                var timeSinceLastMaintenance = DateTimeOffset.UtcNow - lastMaintenanceDate.LastMaintenanceDate;

                // Checks the stored date again, so a run saved elsewhere since the timer was armed
                // postpones this one.
                if(timeSinceLastMaintenance > _offlineDbConfig.MaintenanceInterval)
                {
                    // Started on the thread pool and not awaited; its outcome shows only through
                    // its own log entry and events.
                    _ = Task.Run(() => RunOptimizationNow());
                }
            }

            // After the first, possibly shortened, tick the timer is reset to the full interval
            // for every later tick.
            _maintenanceTimer?.Stop();

            if (_maintenanceTimer is not null)
                _maintenanceTimer.Interval = _offlineDbConfig.MaintenanceInterval.TotalMilliseconds;

            _maintenanceTimer?.Start();
        }
    }
}
