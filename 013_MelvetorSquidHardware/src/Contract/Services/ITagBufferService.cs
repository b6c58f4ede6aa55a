/*
 * Declares a generic contract for tracking tags of a BufferTag-derived type in two collections,
 * staging and buffer. Each collection has its own membership test, snapshot list, count and update
 * event. Settings can be passed through UpdateBufferSettings or through Start. Other events report
 * additions, removals, tags left in the field, and buffer-wide conditions such as empty, single or
 * multiple tags.
 */
using System;
using System.Collections.Generic;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.EventArgs.TagBuffer;
using Melvetor.Squid.Hardware.Model;

namespace Melvetor.Squid.Hardware.Contract.Services
{
    public interface ITagBufferService<T> where T : BufferTag
    {
        void UpdateAlertPeriod(TimeSpan alertPeriod);
        void UpdateBufferSettings(ITagBufferSettings bufferSettings);
        /// <summary>
        /// Returns a T rather than void, so callers get back an instance of the tag type from the
        /// add-or-update.
        /// </summary>
        T AddOrUpdateTag(T tag);
        bool IsInStaging(T tag);
        bool IsInBuffer(T tag);
        /// <summary>
        /// This overload takes the same ITagBufferSettings type that UpdateBufferSettings accepts.
        /// </summary>
        void Start(ITagBufferSettings bufferSettings);
        void Start();
        void Stop();

        IList<T> GetStagingTags();
        IList<T> GetBufferTags();

        void ClearBuffer();
        int GetBufferCount();
        int GetStagingCount();
        bool RemoveTag(T tag);
        void RemoveTags(IEnumerable<T> tags);

        event EventHandler<TagAddedToBufferEventArgs<T>> TagAddedToBufferEvent;
        event EventHandler<TagRemovedFromBufferEventArgs<T>> TagRemovedFromBufferEvent;
        /// <summary>
        /// Reuses the buffer removal argument type, so one handler signature can serve removals
        /// from both collections.
        /// </summary>
        event EventHandler<TagRemovedFromBufferEventArgs<T>> TagRemovedFromStagingEvent;
        event EventHandler<TagLeftInFieldEventArgs> TagLeftInFieldEvent;
        event EventHandler<BufferEmptyEventArgs> BufferEmptyEvent;
        event EventHandler<TagInBufferEventArgs> TagInBufferEvent;
        event EventHandler<MultipleTagsInBufferEventArgs> MultipleTagsInBufferEvent;
        event EventHandler<TagBufferEventArgs<T>> TagUpdated;
        event EventHandler<TagBufferEventArgs<T>> StagingTagUpdated;
    }
}
