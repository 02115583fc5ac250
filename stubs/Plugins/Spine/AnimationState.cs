// Stand-in for spine-csharp's AnimationState and TrackEntry (Spine runtime 3.0-3.4, the old event API the game uses).
// Tracks play over time as the real runtime did: Update advances each track, Apply raises the events passed.
//  - Event: raised from Apply when a track's time passes an event's time (lastTime < t <= time).
//  - End: raised when a track entry ends: replaced by SetAnimation or by a queued AddAnimation entry, cleared by
//    ClearTrack/ClearTracks, or (non-looping, nothing queued) on the first Update after it reached its duration
//    (the runtime clears the track then). A looping entry never ends by itself.
//  - Complete (fired per loop / at the end of a non-looping entry in the real runtime) has no listener in the game
//    and is not declared.
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		internal TrackEntry next;
		internal Animation animation;
		internal bool loop;
		internal float delay, time, lastTime = -1, endTime;
	}

	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);

		public event StartEndDelegate End;
		public event EventDelegate Event;

		AnimationStateData data;
		List<TrackEntry> tracks = new List<TrackEntry>();
		List<Spine.Event> events = new List<Spine.Event>();
		float timeScale = 1;

		public AnimationStateData Data { get { return data; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		internal AnimationState(AnimationStateData data)
		{
			this.data = data;
		}

		internal void Update(float delta)
		{
			delta *= timeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks[i];
				if (current == null) continue;

				current.time += delta;

				TrackEntry next = current.next;
				if (next != null)
				{
					next.time = current.lastTime - next.delay;
					if (next.time >= 0) SetCurrent(i, next);
				}
				else
				{
					// End a non-looping animation when it reached its end time and nothing is queued.
					if (!current.loop && current.lastTime >= current.endTime) ClearTrack(i);
				}
			}
		}

		internal void Apply(Skeleton skeleton)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry current = tracks[i];
				if (current == null) continue;

				events.Clear();
				float time = current.time;
				bool loop = current.loop;
				if (!loop && time > current.endTime) time = current.endTime;
				current.animation.Apply(current.lastTime, time, loop, events);

				Spine.Event[] fired = events.ToArray();
				for (int ii = 0; ii < fired.Length; ii++)
				{
					if (Event != null) Event(this, i, fired[ii]);
				}
				current.lastTime = current.time;
			}
		}

		public void ClearTracks()
		{
			for (int i = 0, n = tracks.Count; i < n; i++)
				ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex >= tracks.Count) return;
			TrackEntry current = tracks[trackIndex];
			if (current == null) return;

			if (End != null) End(this, trackIndex);
			tracks[trackIndex] = null;
		}

		TrackEntry ExpandToIndex(int index)
		{
			if (index < tracks.Count) return tracks[index];
			while (index >= tracks.Count)
				tracks.Add(null);
			return null;
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			TrackEntry current = ExpandToIndex(index);
			if (current != null)
			{
				if (End != null) End(this, index);
			}
			tracks[index] = entry;
		}

		// an animation the skeleton data lacks plays as a blank 0.5 s animation (the skeleton art is missing)
		Animation FindOrBlank(string animationName)
		{
			Animation animation = data.skeletonData.FindAnimation(animationName);
			if (animation == null)
				animation = new Animation(animationName, new List<Spine.Event>(), 0.5f);
			return animation;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = FindOrBlank(animationName);
			ExpandToIndex(trackIndex);

			TrackEntry entry = new TrackEntry();
			entry.animation = animation;
			entry.loop = loop;
			entry.time = 0;
			entry.endTime = animation.duration;
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			Animation animation = FindOrBlank(animationName);

			TrackEntry entry = new TrackEntry();
			entry.animation = animation;
			entry.loop = loop;
			entry.time = 0;
			entry.endTime = animation.duration;

			TrackEntry last = ExpandToIndex(trackIndex);
			if (last != null)
			{
				while (last.next != null)
					last = last.next;
				last.next = entry;
			}
			else
				tracks[trackIndex] = entry;

			if (delay <= 0)
			{
				if (last != null)
					delay += last.endTime;
				else
					delay = 0;
			}
			entry.delay = delay;
			return entry;
		}
	}
}
