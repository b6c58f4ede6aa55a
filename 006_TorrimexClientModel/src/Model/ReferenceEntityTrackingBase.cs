using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Model
{
    /// <summary>
    /// Base database entity class to be used to hold Data Transfer Objects (further down the chain of abstraction layers) from the Web API (generally read from tables
    /// that have are populated by a data sync). This contains the entity's database Id and DbState - used to track offline database state and to tell the
    /// api controller BLL how to update the web database.
    /// </summary>
    public class ReferenceEntityTrackingBase
    {
        /// <summary>
        /// The backing field carries the attributes too, so the state stays out of JSON and out of
        /// the database and is kept only in memory.
        /// </summary>
        [JsonIgnore]
        [NotMapped]
        private TrackingState _dbState;

        [Key]
        [Required]
        public virtual Guid Id { get; set; }

        [JsonIgnore]
        [NotMapped]
        public TrackingState DbState
        {
            get => _dbState;
            // Transitions are one-way. Added is never downgraded to Modified, so an entity created
            // offline is still sent as an insert after later edits. Unchanged and any other value
            // reset the state.
            set
            {
                switch (value)
                {
                    case TrackingState.Added:
                        if (_dbState != TrackingState.Added)
                            _dbState = TrackingState.Added;
                        break;
                    case TrackingState.Modified:
                        // Modifying an Added entity leaves it Added, because the server has not
                        // seen it yet.
                        if (_dbState != TrackingState.Modified && _dbState != TrackingState.Added)
                            _dbState = TrackingState.Modified;
                        break;
                    case TrackingState.Deleted:
                        if (_dbState != TrackingState.Deleted)
                            _dbState = TrackingState.Deleted;
                        break;
                    default:
                        _dbState = TrackingState.Unchanged;
                        break;
                }
            }
        }
    }
}
