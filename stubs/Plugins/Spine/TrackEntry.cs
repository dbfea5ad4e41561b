// Stand-in for the Spine runtime (namespace Spine): AnimationState and TrackEntry. The state keeps one
// entry per track plus a queue behind it; Update advances time and raises Start, Complete and End.
// Written from the project's callers.
using System.Collections.Generic;

namespace Spine
{
	public delegate void TrackEntryDelegate(TrackEntry trackEntry);

	public class TrackEntry
	{
		internal bool started, completed;
		internal float delayLeft;

		public int TrackIndex { get; internal set; }
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		/// <summary>Seconds of the previous entry's track time before this entry starts.</summary>
		public float Delay { get; set; }
		public float TrackTime { get; set; }
		public float TimeScale { get; set; } = 1f;
		public float AnimationEnd { get { return Animation.Duration; } }
		public TrackEntry Next { get; internal set; }
		public bool IsComplete { get { return TrackTime >= AnimationEnd; } }

		public event TrackEntryDelegate Start, Interrupt, End, Complete;

		internal void OnStart() { if (Start != null) Start(this); }
		internal void OnInterrupt() { if (Interrupt != null) Interrupt(this); }
		internal void OnEnd() { if (End != null) End(this); }
		internal void OnComplete() { if (Complete != null) Complete(this); }

		public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
	}

	public class AnimationState
	{
		/// <summary>Length given to an animation the skeleton data doesn't hold.</summary>
		public const float DefaultDuration = 1f;

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(SkeletonData data)
		{
			this.data = data ?? new SkeletonData();
		}

		public SkeletonData Data { get { return data; } }
		public float TimeScale { get; set; } = 1f;

		public event TrackEntryDelegate Start, Interrupt, End, Complete;

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>Replaces the track's entry and its queue; the old entry is interrupted and ended.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			TrackEntry old = GetCurrent(trackIndex);
			SetCurrent(trackIndex, entry);
			if (old != null)
			{
				Raise(old, old.OnInterrupt, Interrupt);
				Raise(old, old.OnEnd, End);
			}
			return entry;
		}

		/// <summary>
		/// Queues after the track's last entry. A delay of 0 or less counts from the end of that
		/// entry's animation; on an empty track the entry starts after the delay.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				entry.Delay = delay;
				entry.delayLeft = delay;
				return entry;
			}
			while (last.Next != null)
				last = last.Next;
			if (delay <= 0f)
				delay += last.AnimationEnd;
			entry.Delay = delay;
			last.Next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++)
				ClearTrack(i);
		}

		public void ClearTrack(int trackIndex)
		{
			TrackEntry entry = GetCurrent(trackIndex);
			if (entry == null)
				return;
			tracks[trackIndex] = null;
			Raise(entry, entry.OnEnd, End);
		}

		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
				UpdateTrack(i, delta);
		}

		/// <summary>Nothing is posed in the stand-in; answers whether any track is playing.</summary>
		public bool Apply(Skeleton skeleton)
		{
			return tracks.Exists(t => t != null);
		}

		void UpdateTrack(int index, float delta)
		{
			TrackEntry entry = tracks[index];
			if (entry == null)
				return;
			float d = delta * entry.TimeScale;
			if (entry.delayLeft > 0f)
			{
				entry.delayLeft -= d;
				if (entry.delayLeft > 0f)
					return;
				d = -entry.delayLeft;
				entry.delayLeft = 0f;
			}
			if (!entry.started)
			{
				entry.started = true;
				Raise(entry, entry.OnStart, Start);
				if (tracks[index] != entry) return;
			}

			float before = entry.TrackTime;
			entry.TrackTime += d;
			float duration = entry.AnimationEnd;
			bool complete;
			if (entry.Loop && duration > 0f)
				complete = (int)(entry.TrackTime / duration) > (int)(before / duration);
			else
				complete = !entry.completed && entry.TrackTime >= duration;
			if (complete)
			{
				entry.completed = true;
				Raise(entry, entry.OnComplete, Complete);
				if (tracks[index] != entry) return;
			}

			TrackEntry next = entry.Next;
			if (next != null && entry.TrackTime >= next.Delay)
			{
				float overflow = entry.TimeScale != 0f ? (entry.TrackTime - next.Delay) / entry.TimeScale : 0f;
				entry.Next = null;
				SetCurrent(index, next);
				Raise(entry, entry.OnEnd, End);
				if (tracks[index] == next)
					UpdateTrack(index, overflow);
			}
		}

		TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
		{
			Animation animation = data.FindAnimation(animationName) ?? new Animation(animationName, DefaultDuration);
			return new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			tracks[trackIndex] = entry;
		}

		void Raise(TrackEntry entry, System.Action onEntry, TrackEntryDelegate onState)
		{
			onEntry();
			if (onState != null)
				onState(entry);
		}
	}
}
