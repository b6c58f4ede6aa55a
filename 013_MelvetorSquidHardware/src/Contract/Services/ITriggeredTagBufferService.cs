/*
 * Extends the tag buffer contract with a trigger window that StartTriggerWindow opens and
 * EndTriggerWindow closes; TriggerActive exposes whether one is open. Addition and update events
 * come in during-trigger and outside-trigger variants. Two events carry plain EventArgs for
 * windows where no tags were added or read.
 */
using System;
using Melvetor.Squid.Hardware.EventArgs.TagBuffer;
using Melvetor.Squid.Hardware.Model;

namespace Melvetor.Squid.Hardware.Contract.Services
{
    public interface ITriggeredTagBufferService<T> : ITagBufferService<T> where T : BufferTag
    {
        event EventHandler<System.EventArgs> NoTagsAddedDuringTriggerEvent;
        event EventHandler<System.EventArgs> NoTagsReadDuringTriggerEvent;
        event EventHandler<TagAddedToBufferEventArgs<T>> TagAddedDuringTriggerEvent;
        event EventHandler<TagBufferEventArgs<T>> TagUpdatedDuringTriggerEvent;
        event EventHandler<TagAddedToBufferEventArgs<T>> TagAddedOutsideTriggerEvent;
        event EventHandler<TagBufferEventArgs<T>> TagUpdatedOutsideTriggerEvent;
        event EventHandler<TagRemovedFromBufferEventArgs<T>> TagRemovedFromTriggeredBufferEvent;
        bool TriggerActive { get; }
        void StartTriggerWindow();
        void EndTriggerWindow();
    }
}
