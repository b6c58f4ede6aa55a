/*
 * Base for persisted entities that tracks in memory what should happen to the entity on save,
 * starting as New. UpdateState moves the state only under fixed rules: New can never be set again,
 * a deleted state can only move to HardDeleted, and Added is not downgraded to Modified.
 * ResetState and Delete are the public entry points, and IsToBeDeleted reads the resulting state.
 */
using Navigator.SharedKernel.Enums;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Navigator.SharedKernel
{
    public abstract class EntityBase
    {
        protected EntityBase()
        {
        }

        /// <summary>
        /// Not mapped to the database. A new instance starts as New, and only UpdateState changes
        /// it.
        /// </summary>
        [NotMapped]
        public TrackingState DbState { get; private set; } = TrackingState.New;

        //NOTE: if you set the state manually with this method, while this thing is attach to a or part of an
        // Ef context, it wont work we think
        protected void UpdateState(TrackingState newState)
        {
            if (newState == TrackingState.New)
            {
                throw new System.InvalidOperationException("Don't EVER UpdateState(TrackingState.New)");
            }


            // you can't undelete an entity from an EF perspective
            if (DbState == TrackingState.HardDeleted || DbState == TrackingState.SoftDeleted && newState != TrackingState.HardDeleted)
            {
                // By operator precedence this reads HardDeleted || (SoftDeleted && newState !=
                // HardDeleted). A hard-deleted entity never changes again, a soft-deleted one can
                // only become HardDeleted, and ResetState leaves both deleted states as they are.
                return;
            }

            switch (newState)
            {
                case TrackingState.Added:
                    if (DbState != TrackingState.Added)
                    {
                        DbState = TrackingState.Added;
                    }
                    break;
                case TrackingState.Modified:
                    // An Added entity stays Added when modified, so an entity created and then
                    // changed before save is still inserted.
                    if (DbState != TrackingState.Modified && DbState != TrackingState.Added)
                    {
                        DbState = TrackingState.Modified;
                    }
                    break;
                case TrackingState.SoftDeleted:
                    if (DbState != TrackingState.SoftDeleted)
                    {
                        DbState = TrackingState.SoftDeleted;
                    }
                    break;
                case TrackingState.HardDeleted:
                    if (DbState != TrackingState.HardDeleted)
                    {
                        DbState = TrackingState.HardDeleted;
                    }
                    break;
                default:
                    // Unchanged, as passed by ResetState, lands here, so ResetState turns New,
                    // Added or Modified into Unchanged.
                    DbState = TrackingState.Unchanged;
                    break;
            }
        }

        public void ResetState()
        {
            UpdateState(TrackingState.Unchanged);
        }

        public void Delete(bool hardDelete)
        {
            if (hardDelete)
            {
                UpdateState(TrackingState.HardDeleted);
            }
            else
            {
                UpdateState(TrackingState.SoftDeleted);
            }
        }
    }

    public static class EntityBaseExtensions
    {
        /// <summary>
        /// True for both soft and hard deletes.
        /// </summary>
        public static bool IsToBeDeleted(this EntityBase entity)
        {
            return entity.DbState == TrackingState.SoftDeleted || entity.DbState == TrackingState.HardDeleted;
        }
    }
}
