/*
 * Sorts the tag add, update and removal events of the underlying tag buffer into those inside a
 * trigger window and those outside it, and re-raises them as separate events. StartTriggerWindow
 * and EndTriggerWindow open and close the window. A positive start or end offset delays the switch
 * with a one-shot timer, while a negative offset switches at once but moves the recorded window
 * boundary back by that amount. With a negative offset, reads that already happened can fall
 * inside the window, so reads near such a boundary are held in one of two timestamped sets and
 * released by one-shot timers once their side is settled. Tags seen during a window are kept as
 * copies, keyed by the settings' key provider, until the base buffer removes them; this decides
 * whether a read counts as new or as an update, and feeds the two counters behind the no-tags
 * events raised when a window closes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.EventArgs.TagBuffer;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Lite.Collections;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;

namespace Melvetor.Squid.Hardware.Services
{
    public class TriggeredTagBufferService<T> : TagBufferService<T>, ITriggeredTagBufferService<T> where T : BufferTag
    {
        /// <summary>
        /// Counts reads of tags that had no entry in the triggered-tag dictionary since the window
        /// last activated; a zero at deactivation raises NoTagsAddedDuringTriggerEvent.
        /// </summary>
        private int _newTagsReadDuringTriggerCounter;

        /// <summary>
        /// Counts every read classified as during the window, new or repeated; a zero at
        /// deactivation raises NoTagsReadDuringTriggerEvent.
        /// </summary>
        private int _anyTagsReadDuringTriggerCounter;

        /// <summary>
        /// The requested state from StartTriggerWindow and EndTriggerWindow, which differs from
        /// _windowActive while a positive offset delay is running.
        /// </summary>
        private bool _triggerActive;

        /// <summary>
        /// The effective window state used to classify events; only ActivateTrigger and
        /// DeactivateTrigger change it.
        /// </summary>
        private bool _windowActive;

        /// <summary>
        /// Effective close time, moved earlier when the end offset is negative; null while a window
        /// is active, which makes the pending-event timer fall back to the age rule.
        /// </summary>
        private DateTime? _endTriggerWindowTime;

        /// <summary>
        /// Effective open time, possibly moved back by a negative start offset; null after
        /// deactivation, so held outside events are then judged only by their age.
        /// </summary>
        private DateTime? _startTriggerWindowTime;

        /// <summary>
        /// One-shot timers, created idle in Init, that defer activation and deactivation by a
        /// positive start or end offset.
        /// </summary>
        private Timer _startWindowDelayTimer;

        private Timer _endWindowDelayTimer;

        /// <summary>
        /// Created on demand by the Kick methods and reset to null by their callbacks, so at most
        /// one of each is scheduled at a time.
        /// </summary>
        private Timer _pendingDuringTriggerTagEventTimer;

        private Timer _possibleOutsideTriggerTagEventTimer;

        public bool TriggerActive => _triggerActive;

        public event EventHandler<System.EventArgs> NoTagsAddedDuringTriggerEvent;

        public event EventHandler<System.EventArgs> NoTagsReadDuringTriggerEvent;

        public event EventHandler<TagAddedToBufferEventArgs<T>> TagAddedDuringTriggerEvent;

        public event EventHandler<TagBufferEventArgs<T>> TagUpdatedDuringTriggerEvent;

        public event EventHandler<TagAddedToBufferEventArgs<T>> TagAddedOutsideTriggerEvent;

        public event EventHandler<TagBufferEventArgs<T>> TagUpdatedOutsideTriggerEvent;

        public event EventHandler<TagRemovedFromBufferEventArgs<T>> TagRemovedFromTriggeredBufferEvent;

        /// <summary>
        /// Reads taken inside the window with a negative end offset, waiting to learn whether they
        /// came before the moved-back close time.
        /// </summary>
        private ConcurrentSet<TriggeredTagBufferTagEvent<T>> _pendingDuringTriggerTagAddEvents = new ConcurrentSet<TriggeredTagBufferTagEvent<T>>();

        /// <summary>
        /// Reads taken outside the window with a negative start offset, waiting in case a trigger
        /// opens with a start time before them.
        /// </summary>
        private ConcurrentSet<TriggeredTagBufferTagEvent<T>> _possibleOutsideTriggerTagAddEvents = new ConcurrentSet<TriggeredTagBufferTagEvent<T>>();

        /// <summary>
        /// Copies of tags read during triggers. Entries leave only when the base buffer removes the
        /// tag, so a tag still present from an earlier window counts as an update rather than a new
        /// add.
        /// </summary>
        private ConcurrentDictionary<string, T> _tagsCurrentlyInTriggeredBuffer = new ConcurrentDictionary<string, T>();

        /// <summary>
        /// Zero unless set from triggered settings; at zero both boundaries switch immediately and
        /// no events are held.
        /// </summary>
        private TimeSpan _triggerStartWindowMargin = TimeSpan.FromMilliseconds(0.0);

        private TimeSpan _triggerEndWindowMargin = TimeSpan.FromMilliseconds(0.0);

        /// <summary>
        /// Guard the check-and-create of each deferral timer, so concurrent events cannot start
        /// two.
        /// </summary>
        private object _possibleOutsideTriggerTimerLock = new object();

        private object _pendingDuringTriggerTimerLock = new object();


        /// <summary>
        /// Takes both offsets from the settings before Init wires up the handlers.
        /// </summary>
        public TriggeredTagBufferService(ILogService logService, ITriggeredTagBufferSettings bufferSettings) : base(logService, bufferSettings)
        {
            _triggerStartWindowMargin = bufferSettings.TriggerWindowStartOffset;
            _triggerEndWindowMargin = bufferSettings.TriggerWindowEndOffset;

            Init();
        }

        /// <summary>
        /// Leaves both offsets at zero, so windows open and close immediately.
        /// </summary>
        public TriggeredTagBufferService(ILogService logService) : base(logService)
        {
            Init();
        }

        /// <summary>
        /// Repeated calls while already triggered are ignored. Cancelling the end delay keeps a
        /// still-pending deactivation from closing the window being opened. With an offset of 300
        /// ms the window opens 300 ms later; with -300 ms it opens now, but its start time is
        /// recorded 300 ms in the past.
        /// </summary>
        public void StartTriggerWindow()
        {
            if (_triggerActive)
            {
                return;
            }

            _triggerActive = true;
            _endWindowDelayTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

            if (_triggerStartWindowMargin == TimeSpan.Zero)
            {
                ActivateTrigger();
                return;
            }

            if (_triggerStartWindowMargin > TimeSpan.Zero)
            {
                _startWindowDelayTimer.Change(_triggerStartWindowMargin, Timeout.InfiniteTimeSpan);
                return;
            }

            // Negative offset: the window opens at once with its start time moved back, so held
            // outside reads newer than that start time become part of the trigger.
            ActivateTrigger(true);

        }

        /// <summary>
        /// Works the same way as StartTriggerWindow: it is ignored unless triggered and cancels any
        /// pending start delay. A positive offset keeps the window open that much longer, so late
        /// reads still count as during the trigger.
        /// </summary>
        public void EndTriggerWindow()
        {
            if (!_triggerActive)
            {
                return;
            }

            _triggerActive = false;
            // A trigger ended before its positive start delay elapses never opens a window.
            _startWindowDelayTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

            if (_triggerEndWindowMargin == TimeSpan.Zero)
            {
                DeactivateTrigger();
                return;
            }

            if (_triggerEndWindowMargin > TimeSpan.Zero)
            {
                _endWindowDelayTimer.Change(_triggerEndWindowMargin, Timeout.InfiniteTimeSpan);
                return;
            }

            // Negative offset: the window closes at once with its end time moved back by the
            // offset; held reads newer than that end time are then passed to the outside path.
            DeactivateTrigger(true);
        }

        /// <summary>
        /// The offsets change only for triggered settings, and any settings still pass to the base.
        /// New offsets affect later boundaries and schedules, not timers already running.
        /// </summary>
        public override void UpdateBufferSettings(ITagBufferSettings bufferSettings)
        {
            if (bufferSettings is ITriggeredTagBufferSettings triggeredTagBufferSettings)
            {
                _triggerStartWindowMargin = triggeredTagBufferSettings.TriggerWindowStartOffset;
                _triggerEndWindowMargin = triggeredTagBufferSettings.TriggerWindowEndOffset;
            }

            base.UpdateBufferSettings(bufferSettings);
        }

        private void Init()
        { 
            // Removing before adding keeps each handler subscribed once, even if Init runs more
            // than once.
            TagAddedToBufferEvent -= TriggeredTagBufferService_TagAddedToBufferEvent;
            TagAddedToBufferEvent += TriggeredTagBufferService_TagAddedToBufferEvent;

            TagUpdated -= TriggeredTagBufferService_TagUpdated;
            TagUpdated += TriggeredTagBufferService_TagUpdated;

            TagRemovedFromBufferEvent -= TriggeredTagBufferService_TagRemovedFromBufferEvent;
            TagRemovedFromBufferEvent += TriggeredTagBufferService_TagRemovedFromBufferEvent;

            // Created without a due time, so they stay idle until Change arms them.
            _startWindowDelayTimer = new Timer(OnStartWindowDelayTimer);
            _endWindowDelayTimer = new Timer(OnEndWindowDelayTimer);
            
        }

        /// <summary>
        /// Forwards a base-buffer removal only for tags held in the triggered dictionary, using the
        /// removed copy as the event payload.
        /// </summary>
        private void TriggeredTagBufferService_TagRemovedFromBufferEvent(object sender, TagRemovedFromBufferEventArgs<T> e)
        {
            var tagKey = _bufferSettings.KeyProvider(e.Tag);

            if (_tagsCurrentlyInTriggeredBuffer.ContainsKey(tagKey))
            {
                _tagsCurrentlyInTriggeredBuffer.TryRemove(tagKey, out var removedTag);

                if (removedTag != null)
                {
                    TagRemovedFromTriggeredBufferEvent?.Invoke(this, new TagRemovedFromBufferEventArgs<T>(removedTag));
                }
            }
        }

        /// <summary>
        /// Classifies a read of a tag already in the base buffer. Inside the window with a
        /// non-negative end offset it is sent at once: as an update if the tag is in the triggered
        /// dictionary, otherwise as an add. With a negative end offset it is held. Outside the
        /// window it is held when the start offset is negative, otherwise raised at once as an
        /// outside update.
        /// </summary>
        private void TriggeredTagBufferService_TagUpdated(object sender, TagBufferEventArgs<T> e)
        {
            if (_windowActive)
            {
                if (_triggerEndWindowMargin >= TimeSpan.Zero)
                {
                    var tagKey = _bufferSettings.KeyProvider(e.Tag);

                    if (_tagsCurrentlyInTriggeredBuffer.ContainsKey(tagKey))
                    {
                        SendTagUpdatedDuringTriggerEvent(e);
                        return;
                    }
                                        
                    // The base buffer already knows the tag but this dictionary does not, so the
                    // read is reported as an add.
                    SendTagAddDuringTriggerEvent(new TagBufferEventArgs<T>(e.Tag));
                }
                else
                {
                    _pendingDuringTriggerTagAddEvents.Add(new TriggeredTagBufferTagEvent<T>(e));
                    KickPendingDuringTriggerTagTimer();
                }
            }
            else
            {
                if (_triggerStartWindowMargin < TimeSpan.Zero)
                {
                    _possibleOutsideTriggerTagAddEvents.Add(new TriggeredTagBufferTagEvent<T>(e));
                    KickPossibleOutsideTriggerTagTimer();
                }
                else
                {
                    TagUpdatedOutsideTriggerEvent?.Invoke(this, e);
                }

            }
        }

        /// <summary>
        /// Same classification as for updates, but new base-buffer tags go through
        /// SendTagAddDuringTriggerEvent, which itself turns a known key into an update.
        /// </summary>
        private void TriggeredTagBufferService_TagAddedToBufferEvent(object sender, TagAddedToBufferEventArgs<T> e)
        {            
            if (_windowActive)
            {
                if (_triggerEndWindowMargin >= TimeSpan.Zero)
                {
                    SendTagAddDuringTriggerEvent(e);
                }
                else
                {
                    _pendingDuringTriggerTagAddEvents.Add(new TriggeredTagBufferTagEvent<T>(e));
                    KickPendingDuringTriggerTagTimer();
                }
            }
            else
            {
                if (_triggerStartWindowMargin >= TimeSpan.Zero)
                {
                    TagAddedOutsideTriggerEvent?.Invoke(this, e);
                }
                else
                {
                    _possibleOutsideTriggerTagAddEvents.Add(new TriggeredTagBufferTagEvent<T>(e));
                    KickPossibleOutsideTriggerTagTimer();
                }

            }
        }
                
        /// <summary>
        /// Schedules the one-shot release of held outside reads, unless one is already scheduled or
        /// the window is active. Without an argument, the due time is the size of the start offset.
        /// An explicit time is the oldest read's remaining hold, clamped to zero because the timer
        /// rejects negative due times other than infinite.
        /// </summary>
        private void KickPossibleOutsideTriggerTagTimer(TimeSpan? timeSpan = null)
        {
            lock (_possibleOutsideTriggerTimerLock)
            {
                if (_possibleOutsideTriggerTagEventTimer == null && !_windowActive)
                {
                    if (timeSpan is null)
                    {
                        _possibleOutsideTriggerTagEventTimer = new Timer(OnPossibleOutsideTriggerTagEventTimer, null, _triggerStartWindowMargin < TimeSpan.Zero ? _triggerStartWindowMargin.Negate() : _triggerStartWindowMargin, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        if (timeSpan.Value < TimeSpan.Zero)
                        {
                            _possibleOutsideTriggerTagEventTimer = new Timer(OnPossibleOutsideTriggerTagEventTimer, null, TimeSpan.Zero, Timeout.InfiniteTimeSpan);
                        }
                        else
                        {
                            _possibleOutsideTriggerTagEventTimer = new Timer(OnPossibleOutsideTriggerTagEventTimer, null, timeSpan.Value, Timeout.InfiniteTimeSpan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart for held during reads: it runs only while the window is active, and its
        /// default due time is the size of the end offset.
        /// </summary>
        private void KickPendingDuringTriggerTagTimer(TimeSpan? timeSpan = null)
        {
            lock (_pendingDuringTriggerTimerLock)
            {
                if (_pendingDuringTriggerTagEventTimer == null && _windowActive)
                {
                    if (timeSpan is null)
                    {
                        _pendingDuringTriggerTagEventTimer = new Timer(OnPendingDuringTriggerTagEventTimer, null, _triggerEndWindowMargin < TimeSpan.Zero ? _triggerEndWindowMargin.Negate() : _triggerEndWindowMargin, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        if (timeSpan.Value < TimeSpan.Zero)
                        {
                            _pendingDuringTriggerTagEventTimer = new Timer(OnPendingDuringTriggerTagEventTimer, null, TimeSpan.Zero, Timeout.InfiniteTimeSpan);
                        }
                        else
                        {
                            _pendingDuringTriggerTagEventTimer = new Timer(OnPendingDuringTriggerTagEventTimer, null, timeSpan.Value, Timeout.InfiniteTimeSpan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases settled outside reads, oldest first. If a window has started, these are the
        /// reads taken before its moved-back start; otherwise they are the reads held at least the
        /// size of the start offset. The list is built first so that removing items inside the loop
        /// is allowed.
        /// </summary>
        private void OnPossibleOutsideTriggerTagEventTimer(object state)
        {
            var dtNow = DateTime.Now;
            var triggerStartWindowMarginMs = _triggerStartWindowMargin.TotalMilliseconds;
            foreach (var possibleOutsideTriggerTagAddEvent in _possibleOutsideTriggerTagAddEvents.Where(x =>
            {
                if (_startTriggerWindowTime.HasValue)
                {
                    return x.AddTime < _startTriggerWindowTime.Value;
                }

                // Example with an offset of -500 ms: a read 600 ms old gives -600 <= -500 and is
                // released, while one 200 ms old gives -200 and waits.
                return (x.AddTime - dtNow).TotalMilliseconds <= triggerStartWindowMarginMs;
            }).OrderBy(x => x.AddTime).ToList())
            {
                if (possibleOutsideTriggerTagAddEvent.Tag is TagAddedToBufferEventArgs<T>)
                {
                    TagAddedOutsideTriggerEvent?.Invoke(this, (TagAddedToBufferEventArgs<T>)possibleOutsideTriggerTagAddEvent.Tag);
                }
                else
                {
                    TagUpdatedOutsideTriggerEvent?.Invoke(this, possibleOutsideTriggerTagAddEvent.Tag);
                }

                _possibleOutsideTriggerTagAddEvents.Remove(possibleOutsideTriggerTagAddEvent);
            }

            // Cleared before rescheduling so the Kick call below can create a new timer.
            _possibleOutsideTriggerTagEventTimer = null;

            if (_possibleOutsideTriggerTagAddEvents.Count > 0)
            {
                if (!_windowActive)
                {
                    // The next due time is the oldest remaining read's leftover hold: with -500 ms
                    // and an oldest age of 200 ms, the timer fires again in 300 ms.
                    KickPossibleOutsideTriggerTagTimer(_triggerStartWindowMargin.Negate() - (dtNow - _possibleOutsideTriggerTagAddEvents.Min(x => x.AddTime)));
                }
                else
                {
                    // A window opened after these reads with a start time before them, so they
                    // belong to the trigger and move to the pending set. With a non-negative end
                    // offset the computed time is not positive, so they are released at once.
                    _possibleOutsideTriggerTagAddEvents.ToList().ForEach(x => _pendingDuringTriggerTagAddEvents.Add(x));
                    _possibleOutsideTriggerTagAddEvents.Clear();
                    KickPendingDuringTriggerTagTimer(_triggerEndWindowMargin.Negate() - (dtNow - _pendingDuringTriggerTagAddEvents.Min(x => x.AddTime)));
                }
            }
        }

        /// <summary>
        /// Releases held during reads as adds during the trigger. Once the window has closed, these
        /// are the reads taken before its moved-back end time; while it is open, they are the reads
        /// held at least the size of the end offset.
        /// </summary>
        private void OnPendingDuringTriggerTagEventTimer(object state)
        {
            var dtNow = DateTime.Now;
            var triggerEndWindowMarginMs = _triggerEndWindowMargin.TotalMilliseconds;
            foreach (var pendingDuringTriggerTagAddEvent in _pendingDuringTriggerTagAddEvents.Where(x =>
            {
                if (_endTriggerWindowTime.HasValue)
                {
                    return x.AddTime < _endTriggerWindowTime.Value;
                }

                return (x.AddTime - dtNow).TotalMilliseconds <= triggerEndWindowMarginMs;
            }).OrderBy(x => x.AddTime).ToList())
            {
                SendTagAddDuringTriggerEvent(
                    pendingDuringTriggerTagAddEvent.Tag);

                _pendingDuringTriggerTagAddEvents.Remove(pendingDuringTriggerTagAddEvent);
            }

            _pendingDuringTriggerTagEventTimer = null;

            if (_pendingDuringTriggerTagAddEvents.Count > 0)
            {
                if (_windowActive)
                {
                    KickPendingDuringTriggerTagTimer(_triggerEndWindowMargin.Negate() - (dtNow - _pendingDuringTriggerTagAddEvents.Min(x => x.AddTime)));
                }
                else
                {
                    // Reads left after the window closed came after the moved-back end time, so
                    // they move to the outside set and are rescheduled by the start offset.
                    _pendingDuringTriggerTagAddEvents.ToList().ForEach(x => _possibleOutsideTriggerTagAddEvents.Add(x));
                    _pendingDuringTriggerTagAddEvents.Clear();
                    EmptyTriggerBuffer();
                    KickPossibleOutsideTriggerTagTimer(_triggerStartWindowMargin.Negate() - (dtNow - _possibleOutsideTriggerTagAddEvents.Min(x => x.AddTime)));
                }
            }
        }

        private void EmptyTriggerBuffer()
        {
        }

        /// <summary>
        /// A read whose key is new to the dictionary adds to both counters and is stored as a
        /// DeepCopy reset with the read's last read time; known keys go to the update path. The
        /// AddOrUpdate update branch runs only if another thread inserts the key between the check
        /// and the call.
        /// </summary>
        private void SendTagAddDuringTriggerEvent(TagBufferEventArgs<T> eventArgs)
        {
            var tagKey = _bufferSettings.KeyProvider(eventArgs.Tag);

            if (!_tagsCurrentlyInTriggeredBuffer.ContainsKey(tagKey))
            {
                _newTagsReadDuringTriggerCounter++;
                _anyTagsReadDuringTriggerCounter++;

                var addOrUpdateTag = _tagsCurrentlyInTriggeredBuffer.AddOrUpdate(tagKey, key =>
                {
                    var copiedTag = eventArgs.Tag.DeepCopy();
                    copiedTag.Reset(eventArgs.Tag.LastReadTime);
                    return copiedTag;
                }, (key, existingTag) =>
                {
                    existingTag.UpdateBufferTag(eventArgs.Tag.LastReadTime.UtcDateTime, eventArgs.Tag.Rssi, eventArgs.Tag.AntennaName);
                    return existingTag;
                });

                TagAddedDuringTriggerEvent?.Invoke(this, new TagAddedToBufferEventArgs<T>(addOrUpdateTag));
            }
            else
            {
                SendTagUpdatedDuringTriggerEvent(eventArgs);
            }
        }

        /// <summary>
        /// Counts the read and merges its time, RSSI and antenna into the stored copy, or stores a
        /// fresh copy if the entry is missing. The event carries the stored copy, not the
        /// base-buffer tag.
        /// </summary>
        private void SendTagUpdatedDuringTriggerEvent(TagBufferEventArgs<T> eventArgs)
        {
            _anyTagsReadDuringTriggerCounter++;
            var tagKey = _bufferSettings.KeyProvider(eventArgs.Tag);
            var addOrUpdateTag = _tagsCurrentlyInTriggeredBuffer.AddOrUpdate(tagKey, key =>
            {
                var copiedTag = eventArgs.Tag.DeepCopy();
                copiedTag.Reset(eventArgs.Tag.LastReadTime);
                return copiedTag;
            }, (key, existingTag) =>
            {
                existingTag.UpdateBufferTag(eventArgs.Tag.LastReadTime.UtcDateTime, eventArgs.Tag.Rssi, eventArgs.Tag.AntennaName);
                return existingTag;
            });

            TagUpdatedDuringTriggerEvent?.Invoke(this, new TagBufferEventArgs<T>(addOrUpdateTag));
        }
        
        /// <summary>
        /// Closes the effective window. With adjustTime, a negative end offset moves the end time
        /// back: an offset of -200 ms at 10.5 s gives 10.3 s, and held reads before that still
        /// count as during. Clearing the start time returns outside holding to the age rule. The
        /// no-tags events use the counters that ActivateTrigger last reset.
        /// </summary>
        private void DeactivateTrigger(bool adjustTime = false)
        {
            _startTriggerWindowTime = null;
            _endTriggerWindowTime = DateTime.Now;
            if (adjustTime)
            {
                _endTriggerWindowTime = _endTriggerWindowTime.Value.Add(_triggerEndWindowMargin);
            }

            _windowActive = false;

            if (_newTagsReadDuringTriggerCounter <= 0)
            {
                NoTagsAddedDuringTriggerEvent?.Invoke(this, System.EventArgs.Empty);
            }

            if (_anyTagsReadDuringTriggerCounter <= 0)
            {
                NoTagsReadDuringTriggerEvent?.Invoke(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens the effective window. A negative start offset moves the start time back when
        /// adjustTime is set, and both counters are reset so the no-tags events describe only this
        /// window.
        /// </summary>
        private void ActivateTrigger(bool adjustTime = false)
        {
            _endTriggerWindowTime = null;
            _startTriggerWindowTime = DateTime.Now;
            if (adjustTime)
            {
                _startTriggerWindowTime = _startTriggerWindowTime.Value.Add(_triggerStartWindowMargin);
            }

            _newTagsReadDuringTriggerCounter = 0;
            _anyTagsReadDuringTriggerCounter = 0;
            _windowActive = true;
        }

        /// <summary>
        /// Timer callbacks for positive offsets close or open without time adjustment, so the
        /// recorded boundary is the moment the delay ends.
        /// </summary>
        private void OnEndWindowDelayTimer(object state)
        {
            DeactivateTrigger();
        }

        private void OnStartWindowDelayTimer(object state)
        {
            ActivateTrigger();
        }        

        /// <summary>
        /// Pairs held event args with the local time they were queued; the release timers compare
        /// this time against DateTime.Now and the window boundary times.
        /// </summary>
        internal class TriggeredTagBufferTagEvent<U> where U : BufferTag
        {
            public TagBufferEventArgs<U> Tag { get; private set; }

            public DateTime AddTime { get; private set; }

            public TriggeredTagBufferTagEvent(TagBufferEventArgs<U> tag)
            {
                Tag = tag;
                AddTime = DateTime.Now;
            }
        }
    }
}
