/*
 * Keeps tags reported by a reader in two keyed dictionaries: a staging area for reads whose
 * ReadDtDiff is still below EnterBufferPeriod, and a buffer for tags that have reached it.
 * AddOrUpdateTag routes each read by its KeyProvider key, merges repeat reads into the stored tag
 * through UpdateBufferTag, and then promotes qualifying staging tags while BufferSize allows.
 * Start arms a one-shot timer that runs OnCheckTags every BufferCheckPeriod. That check promotes
 * tags, drops stale ones, detects overstays and raises events when the buffer count changes. Both
 * constructors call Start, so monitoring runs from construction.
 */
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.EventArgs.TagBuffer;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Lite.Threading;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Melvetor.Squid.Hardware.Services
{
    public class TagBufferService<T> : ITagBufferService<T> where T : BufferTag
    {
		/// <summary>
		/// Taken only by AddToStaging; updates and removals of staging entries elsewhere do not
		/// take it.
		/// </summary>
		private ThreadLocker _stagingLock = new ThreadLocker();
        private ConcurrentDictionary<string, T> _stagingTags;
        /// <summary>
        /// Taken only by AddToBuffer, so each insert, its event and the matching staging removal
        /// run as one step.
        /// </summary>
        private ThreadLocker _bufferLock = new ThreadLocker();
        /// <summary>
        /// MinValue makes the first OnCheckTags resync the counters; _bufferCountSyncIntervalMs
        /// then spaces resyncs at least 5000 ms apart.
        /// </summary>
        private DateTimeOffset _lastBufferCountSyncDt = DateTimeOffset.MinValue;
        private int _bufferCountSyncIntervalMs = 5000;
		private ConcurrentDictionary<string, T> _bufferTags;
		protected TagBufferSettings _bufferSettings;
		private Timer _monitorIntervalTimer;
		/// <summary>
		/// Start checks this to avoid a second timer, and OnCheckTags checks it to skip work and
		/// stop re-arming after Stop.
		/// </summary>
		private bool _monitorRunning;
		/// <summary>
		/// Forces the first check after Start to raise a count event even though the count still
		/// equals _lastBufferTagCount of 0.
		/// </summary>
		private bool _firstCheckFlag;
		private int _lastBufferTagCount;
		/// <summary>
		/// Latches whether any buffer tag has overstayed; it is cleared when the buffer count
		/// reaches zero.
		/// </summary>
		private bool _hasTagLeftInField;
		private string _name;
		protected readonly ILogService _logService;
		/// <summary>
		/// Running counters returned by GetStagingCount and GetBufferCount; they can drift from the
		/// dictionary counts until a resync.
		/// </summary>
		private int _currentStagingTagCount;
		private int _currentBufferTagCount;

		public TagBufferService(ILogService logService)
		{
			_bufferSettings = new TagBufferSettings();
			InitBuffer();
			_logService = logService;
            // InitBuffer must run first because Start calls ClearBuffer on both dictionaries.
            Start(_bufferSettings);
		}

		public TagBufferService(ILogService logService, ITagBufferSettings bufferSettings)
		{
			// Throws InvalidCastException if the settings object is not a TagBufferSettings.
			_bufferSettings = (TagBufferSettings)bufferSettings;
			InitBuffer();
			_logService = logService;
            Start(_bufferSettings);
		}

		private void InitBuffer()
		{
			// A random GUID name keeps log lines of unnamed instances apart.
			if (string.IsNullOrEmpty(_bufferSettings.BufferName))
			{
				_name = Guid.NewGuid().ToString();
			}
			else
			{
				_name = _bufferSettings.BufferName;
			}
			_stagingTags = new ConcurrentDictionary<string, T>();
			_bufferTags = new ConcurrentDictionary<string, T>();
		}

		/// <summary>
		/// A zero or negative period becomes InfiniteTimeSpan, which OnCheckTags treats as overstay
		/// checking turned off.
		/// </summary>
		public void UpdateAlertPeriod(TimeSpan alertPeriod)
		{
			if (alertPeriod.Ticks > 0L)
			{
				_bufferSettings.BufferOverstayPeriod = alertPeriod;
				return;
			}
			_bufferSettings.BufferOverstayPeriod = Timeout.InfiniteTimeSpan;
		}

		/// <summary>
		/// Replaces the whole settings object; stored tags stay, but later lookups use the new
		/// KeyProvider.
		/// </summary>
		public virtual void UpdateBufferSettings(ITagBufferSettings bufferSettings)
		{
			_bufferSettings = (TagBufferSettings)bufferSettings;
		}

		private void AddToStaging(T tag)
		{
			string k = _bufferSettings.KeyProvider(tag);
			try
			{
				_stagingLock.Wait();
				// Only a key not yet staged is inserted, so the counter grows once per key.
				if (!_stagingTags.ContainsKey(k))
				{
					_logService.LogMessage(string.Format(
						"Buffer '{0}': Added to Staging: {1}, RSSI: {2}, Count: {3}, DT: {4}, Ant: {5}",
						 _name, k, tag.Rssi, tag.ReadCount, tag.LastReadTime.LocalDateTime.ToString("yyyy-MM-ddThh:mm:ss.fff"), tag.AntennaName));

					tag = _stagingTags.AddOrUpdate(k, tag, (key, oldVal) =>
					{
						return tag;
					});
					_currentStagingTagCount++;
				}
			}
			finally
			{
				_stagingLock.Release();
			}
		}

		private void AddToBuffer(T tag)
		{
			string k = _bufferSettings.KeyProvider(tag);
			try
			{
				_bufferLock.Wait();
				// The insert and TagAddedToBufferEvent happen only for a new key, but the staging
				// removal below runs in every case, so promotion moves a key from staging to
				// buffer.
				if (!_bufferTags.ContainsKey(k))
				{
					// ReadDtDiff is in ticks, and 10,000 ticks make a millisecond; e.g. ReadCount
					// 20 over 500 ms logs 20 / 0.5 = 40.00 rd/s.
					long lDiff = tag.ReadDtDiff / 10000L; //(msec)
					_logService.LogMessage(string.Format(
						"Buffer '{0}': Added to Buffer: {1}, RSSI: {2}, Count: {3}, DT: {4}, Ant: {5}, Read Δ (ms): {6} @ {7} rd/s",
						_name, k, tag.Rssi, tag.ReadCount, tag.LastReadTime.LocalDateTime.ToString("yyyy-MM-ddThh:mm:ss.fff"), tag.AntennaName, lDiff, ((double)tag.ReadCount / (lDiff/1000d)).ToString("N2")));
					tag = _bufferTags.AddOrUpdate(k, tag, (key, oldVal) =>
					{
						return tag;
					});
					_currentBufferTagCount++;
					TagAddedToBufferEvent?.Invoke(this, new TagAddedToBufferEventArgs<T>(tag));
				}
				if (_stagingTags.TryRemove(k, out _))
				{
					_logService.LogMessage("Buffer '" + _name + "': Removed from staging: " + k);
					_currentStagingTagCount--;
				}
			}
			finally
			{
				_bufferLock?.Release();
			}
		}

		public bool IsInStaging(T tag)
		{
			string k = _bufferSettings.KeyProvider(tag);
			bool result = _stagingTags.ContainsKey(k);
			return result;
		}

		public bool IsInBuffer(T tag)
		{
			string k = _bufferSettings.KeyProvider(tag);
			bool result = _bufferTags.ContainsKey(k);
			return result;
		}

        public T AddOrUpdateTag(T tag)
		{
			// Weak reads are neither stored nor merged, and the caller gets its own instance back.
			if (tag.Rssi < _bufferSettings.MinRssi)
			{
				return tag;
			}

            string k = _bufferSettings.KeyProvider(tag);
			bool isInStaging = _stagingTags.ContainsKey(k);
			bool isInBuffer = _bufferTags.ContainsKey(k);
			// Example: EnterBufferPeriod of 1 s is 10,000,000 ticks, so a new key whose read has
			// ReadDtDiff 0 is staged. With a zero period, or a ReadDtDiff already at the period,
			// it falls through to the final else and enters the buffer directly.
			if (!isInStaging && !isInBuffer)
			{
				if (_bufferSettings.EnterBufferPeriod.Ticks > 0L)
				{
					if (tag.ReadDtDiff < _bufferSettings.EnterBufferPeriod.Ticks)
					{
                        // A Clone is stored and returned, so later merges act on the stored
                        // instance.
                        T tagAdd = (T)tag.Clone();
                        AddToStaging(tagAdd);
						return tagAdd;
					}
				}
			}
			T currTag;
			if (isInStaging)
			{
				if (_stagingTags.TryGetValue(k, out currTag))
				{
					// Merges the new read into the stored tag; the AddOrUpdate below writes that
					// same instance back under the key.
					currTag.UpdateBufferTag(tag);

					if (_bufferSettings.LogAllTagReads)
					{
						long lDiff = currTag.ReadDtDiff / 10000L; //(msec)
						_logService.LogMessage(string.Format(
							"Buffer '{0}': Update staging read: {1}, RSSI: {2}, Count: {3}, DT: {4}, Ant: {5}, Read Δ (ms): {6} @ {7} rd/s",
							_name, k, tag.Rssi, currTag.ReadCount, currTag.LastReadTime.LocalDateTime.ToString("yyyy-MM-ddThh:mm:ss.fff"), tag.AntennaName, lDiff, ((double)currTag.ReadCount / (lDiff/1000d)).ToString("N2")));
					}
					_stagingTags.AddOrUpdate(k, currTag, (key, oldVal) =>
					{
						return currTag;
					});
					// Repairs a counter that has drifted to zero or below while a staged key
					// clearly exists.
					if (_currentStagingTagCount <= 0)
					{
						_currentStagingTagCount = _stagingTags.Count;
					}
					StagingTagUpdated?.Invoke(this, new TagBufferEventArgs<T>(currTag));
				}
				else
				{
					// The key was removed between the ContainsKey check and this lookup, so the
					// read starts over in staging.
					currTag = (T)tag.Clone();
					AddToStaging(currTag);
				}
			}
			else if (_bufferTags.TryGetValue(k, out currTag))
			{
				currTag.UpdateBufferTag(tag);

				if (_bufferSettings.LogAllTagReads)
				{
					long lDiff = currTag.ReadDtDiff / 10000L; //(msec)
					_logService.LogMessage(string.Format(
						"Buffer '{0}': Update buffer read: {1}, RSSI: {2}, Count: {3}, DT: {4}, Ant: {5}, Read Δ (ms): {6} @ {7} rd/s",
						_name, k, tag.Rssi, currTag.ReadCount, currTag.LastReadTime.LocalDateTime.ToString("yyyy-MM-ddThh:mm:ss.fff"), tag.AntennaName, lDiff, ((double)currTag.ReadCount / (lDiff/1000d)).ToString("N2")));
				}
	
				_bufferTags.AddOrUpdate(k, currTag, (key, oldVal) =>
				{
					return currTag;
				});
				if (_currentBufferTagCount <= 0)
				{
					_currentBufferTagCount = _bufferTags.Count;
				}
				TagUpdated?.Invoke(this, new TagBufferEventArgs<T>(currTag));
			}
			else
			{
				// Reached for a key in neither dictionary that was not staged, or one that left
				// the buffer after the earlier check.
				currTag = (T)tag.Clone();
				AddToBuffer(currTag);
			}
			// Each stored read tries promotion at once, so a staged tag whose merged ReadDtDiff
			// reaches the period does not wait for the timer.
			TransitionAnyValidTagsToBuffer();
			return currTag;
		}

        public bool RemoveTag(T tag)
        {
			T tagFndInStaging = default(T);
			T tagFndInBuffer = default(T);
            // Removes the key from both areas and resyncs both counters; no removal events are
            // raised here. The result is true if either area held the key.
            string k = _bufferSettings.KeyProvider(tag);
			_stagingTags.TryRemove(k, out tagFndInStaging);
			_bufferTags.TryRemove(k, out tagFndInBuffer);
			_currentStagingTagCount = _stagingTags.Count;
			_currentBufferTagCount = _bufferTags.Count;
			return tagFndInStaging != null || tagFndInBuffer != null;
        }

        public void RemoveTags(IEnumerable<T> tags)
        {
            foreach (var tag in tags)
            {
                RemoveTag(tag);
            }
            return;
        }

		private void TransitionAnyValidTagsToBuffer()
		{
			// A negative BufferSize means no limit.
			if (_bufferSettings.BufferSize < 0 || _bufferTags.Count() < _bufferSettings.BufferSize)
			{
				// Candidates have ReadDtDiff of at least EnterBufferPeriod, with the longest
				// ReadDtDiff first and the higher Rssi breaking ties. Example: with BufferSize 2,
				// one buffered tag and candidates A (3 s) and B (2 s), only A moves.
				List<T> stagingTagsToMove = _stagingTags.Values.Where(x => x.ReadDtDiff >= _bufferSettings.EnterBufferPeriod.Ticks).OrderByDescending(o => o.ReadDtDiff).ThenByDescending(p => p.Rssi).ToList();
				if (stagingTagsToMove.Count() > 0)
				{
					int index = 0;
					// The buffer count is checked again after each AddToBuffer, so the loop stops
					// as soon as the buffer is full.
					while (((_bufferTags.Count() < _bufferSettings.BufferSize) || (_bufferSettings.BufferSize < 0)) && index < stagingTagsToMove.Count())
					{
						T tagToMove = stagingTagsToMove[index++];
						AddToBuffer(tagToMove);
					}
				}
			}
		}

		public void Start(ITagBufferSettings bufferSettings)
		{
			// The new settings apply even when monitoring is already running, because Start() then
			// returns early.
			UpdateBufferSettings(bufferSettings);
			Start();
		}

		public void Start()
		{
			if (_monitorRunning)
			{
				return;
			}
			// Restarting discards every stored tag and resets all detection state.
			_currentStagingTagCount = 0;
			_currentBufferTagCount = 0;
			_firstCheckFlag = true;
			_lastBufferTagCount = 0;
			_hasTagLeftInField = false;
			ClearBuffer();
			_monitorRunning = true;
			// The period is Infinite, so the timer fires once; OnCheckTags re-arms it in its
			// finally block, so checks never overlap.
			_monitorIntervalTimer = new Timer(OnCheckTags, null, (int)_bufferSettings.BufferCheckPeriod.TotalMilliseconds, Timeout.Infinite);
		}

		public void Stop()
		{
			// The flag is cleared first so a check already running does not re-arm the timer;
			// stored tags are kept.
			_monitorRunning = false;
            _monitorIntervalTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            _monitorIntervalTimer?.Dispose();
			_monitorIntervalTimer = null;
		}

        public IList<T> GetStagingTags()
        {
            // Returns a snapshot list; later changes to the dictionary do not appear in it.
            return _stagingTags.Select(d => d.Value).ToList();
        }

        public IList<T> GetBufferTags()
        {
            return _bufferTags.Select(d => d.Value).ToList();
        }

        public void ClearBuffer()
        {
            _stagingTags.Clear();
            _bufferTags.Clear();
            _currentStagingTagCount = 0;
            _currentBufferTagCount = 0;
        }

		/// <summary>
		/// Returns the running counter, which can lag the dictionary until the next resync in
		/// OnCheckTags.
		/// </summary>
		public int GetBufferCount()
		{
			return _currentBufferTagCount;
		}

		public int GetStagingCount()
		{
			return _currentStagingTagCount;
		}

		public event EventHandler<TagAddedToBufferEventArgs<T>> TagAddedToBufferEvent;

		/// <summary>
		/// Raised only by OnCheckTags when stale tags expire, never by RemoveTag or RemoveTags.
		/// </summary>
		public event EventHandler<TagRemovedFromBufferEventArgs<T>> TagRemovedFromBufferEvent;

		public event EventHandler<TagRemovedFromBufferEventArgs<T>> TagRemovedFromStagingEvent;

		public event EventHandler<TagLeftInFieldEventArgs> TagLeftInFieldEvent;

		public event EventHandler<BufferEmptyEventArgs> BufferEmptyEvent;

		public event EventHandler<TagInBufferEventArgs> TagInBufferEvent;

		public event EventHandler<MultipleTagsInBufferEventArgs> MultipleTagsInBufferEvent;

        public event EventHandler<TagBufferEventArgs<T>> TagUpdated;

		public event EventHandler<TagBufferEventArgs<T>> StagingTagUpdated;

		private void OnCheckTags(object state)
		{
			if (!_monitorRunning)
			{
				return;
			}
			try
			{
				bool debouncing = false;
				DateTimeOffset dtNow = DateTimeOffset.UtcNow;
				TransitionAnyValidTagsToBuffer();
				// Resyncs at most once per interval, so the counter-based guards below can skip a
				// pass until then.
				if ((dtNow - _lastBufferCountSyncDt).TotalMilliseconds > _bufferCountSyncIntervalMs)
				{
					_currentStagingTagCount = _stagingTags.Count;
					_currentBufferTagCount = _bufferTags.Count;
					_lastBufferCountSyncDt = dtNow;
				}

				if (_currentStagingTagCount > 0)
				{
					// A staged tag is stale when the time since its LastReadTime exceeds
					// StaleStagingTagPeriod; each removed tag raises TagRemovedFromStagingEvent.
					List<KeyValuePair<string,T>> itemsToRemove = _stagingTags.Where(t => (dtNow.UtcDateTime.Ticks - t.Value.LastReadTime.UtcDateTime.Ticks) > _bufferSettings.StaleStagingTagPeriod.Ticks).ToList();
					foreach (var item in itemsToRemove)
					{
						if (_stagingTags.TryRemove(item.Key, out T staleTag))
						{
							long lDiff = item.Value.ReadDtDiff / 10000L; //(msec)
							_logService.LogMessage(string.Format(
								"Buffer '{0}': Removed from staging: {1}, Max RSSI: {2}, Total Count: {3}, Last Read: {4}, Ant: {5}, Read Δ (ms): {6} @ {7} rd/s",
								_name, item.Key, item.Value.MaxRssi, item.Value.ReadCount, item.Value.LastReadTime.LocalDateTime.ToString("yyyy-MM-ddThh:mm:ss.fff"), item.Value.AntennaName, lDiff, ((double)item.Value.ReadCount / (lDiff/1000d)).ToString("N2")));
							_currentStagingTagCount--;
							TagRemovedFromStagingEvent?.Invoke(this, new TagRemovedFromBufferEventArgs<T>(item.Value));
						}
					}
					if (itemsToRemove.Count > 0)
					{
						_currentStagingTagCount = _stagingTags.Count;
					}
				}

				if (_currentBufferTagCount > 0)
				{
					// Buffer staleness uses StaleBufferTagPeriod, and each removal raises
					// TagRemovedFromBufferEvent.
					List<KeyValuePair<string, T>> itemsToRemove = _bufferTags.Where(t => (dtNow.UtcDateTime.Ticks - t.Value.LastReadTime.UtcDateTime.Ticks) > _bufferSettings.StaleBufferTagPeriod.Ticks).ToList();
					foreach (var item in itemsToRemove)
					{
						if (_bufferTags.TryRemove(item.Key, out T staleTag))
						{
							_currentBufferTagCount--;
							if (_currentBufferTagCount <= 0)
							{
								_currentBufferTagCount = _bufferTags.Count;
							}
							TagRemovedFromBufferEvent?.Invoke(this, new TagRemovedFromBufferEventArgs<T>(item.Value));
							long lDiff = item.Value.ReadDtDiff / 10000L; //(msec)
							_logService.LogMessage(string.Format(
								"Buffer '{0}': Removed from buffer: {1}, Max RSSI: {2}, Total Count: {3}, Last Read: {4}, Ant: {5}, Read Δ (ms): {6} @ {7} rd/s",
								_name, item.Key, item.Value.MaxRssi, item.Value.ReadCount, item.Value.LastReadTime.LocalDateTime.ToString("yyyy-MM-ddThh:mm:ss.fff"), item.Value.AntennaName, lDiff, ((double)item.Value.ReadCount / (lDiff/1000d)).ToString("N2")));
						}
					}
					if (itemsToRemove.Count > 0)
					{
						_currentBufferTagCount = _bufferTags.Count;
					}

					if (_bufferSettings.BufferOverstayPeriod != Timeout.InfiniteTimeSpan)
					{
						// Overstay counts from FirstReadTime, so a tag still being read overstays
						// too: with a 10 s period, a tag first read 12 s ago counts.
						List<KeyValuePair<string, T>> overstayedTags = _bufferTags.Where(t => (dtNow.UtcDateTime.Ticks - t.Value.FirstReadTime.UtcDateTime.Ticks) > _bufferSettings.BufferOverstayPeriod.Ticks).ToList();
						debouncing = (overstayedTags.Count > 0);
						// Fires only when the overstay state changes and exactly one tag is
						// counted in the buffer.
						if (_hasTagLeftInField != debouncing)
						{
							_hasTagLeftInField = debouncing;
							if (_currentBufferTagCount == 1)
							{
								TagLeftInFieldEventArgs e = new TagLeftInFieldEventArgs(debouncing);
								TagLeftInFieldEvent?.Invoke(this, e);
							}
						}
					}
				}

                int currentBufferCount = _currentBufferTagCount;
				// On a count change: more than one tag raises MultipleTagsInBufferEvent; one
				// overstayed tag raises TagLeftInFieldEvent; one other tag raises
				// TagInBufferEvent; zero raises BufferEmptyEvent.
				if ((_firstCheckFlag) || (currentBufferCount != _lastBufferTagCount))
				{
					_firstCheckFlag = false;
					if (currentBufferCount > 0)
					{
						if (currentBufferCount > 1)
						{
							MultipleTagsInBufferEvent?.Invoke(this, new MultipleTagsInBufferEventArgs(currentBufferCount));
						}
						else if (_hasTagLeftInField)
						{
							TagLeftInFieldEvent?.Invoke(this, new TagLeftInFieldEventArgs(_hasTagLeftInField));
						}
						else
						{
							TagInBufferEvent?.Invoke(this, new TagInBufferEventArgs());
						}
					}
					else
					{
						BufferEmptyEvent?.Invoke(this, new BufferEmptyEventArgs());
					}
				}
				if (currentBufferCount <= 0)
				{
					_hasTagLeftInField = false;
				}
				_lastBufferTagCount = currentBufferCount;
			}
			catch (Exception ex)
			{
                // Catching here keeps the finally block re-arming the timer after a failed check.
                _logService.LogMessage("Buffer '" + _name + "' exception in 'OnCheckTags'", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, ex);
			}
			finally
			{
				if (_monitorRunning)
				{
					// Re-arms only while running, so Stop ends the cycle after any check in
					// progress.
					_monitorIntervalTimer?.Change((int)_bufferSettings.BufferCheckPeriod.TotalMilliseconds, Timeout.Infinite);
				}
			}
		}
	}
}
