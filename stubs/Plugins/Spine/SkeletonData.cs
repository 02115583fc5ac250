// Stand-in for spine-csharp's SkeletonData, Animation, EventData, Event, AnimationStateData and SkeletonJson.
// Only what the game reads: animations (name, duration, event timeline) and event names. The skeleton art is
// missing, so the data comes from one blank placeholder file in Spine's JSON format (bones, slots and skins are
// not read). An animation's duration is its last key time, as Spine computes it.
using System.Collections.Generic;
using System.Text.Json;

namespace Spine
{
	public class EventData
	{
		string name;

		public string Name { get { return name; } }

		internal EventData(string name)
		{
			this.name = name;
		}
	}

	public class Event
	{
		EventData data;
		internal float time;

		public EventData Data { get { return data; } }

		internal Event(float time, EventData data)
		{
			this.time = time;
			this.data = data;
		}
	}

	public class Animation
	{
		internal string name;
		internal List<Event> timelineEvents;   // sorted by time
		public float duration;

		internal Animation(string name, List<Event> timelineEvents, float duration)
		{
			this.name = name;
			this.timelineEvents = timelineEvents;
			this.duration = duration;
		}

		// raises the events with lastTime < time of the event <= time (looping wraps as the runtime's EventTimeline)
		internal void Apply(float lastTime, float time, bool loop, List<Event> firedEvents)
		{
			if (loop && duration != 0)
			{
				time %= duration;
				if (lastTime > 0) lastTime %= duration;
			}
			if (lastTime > time)
			{
				fire(lastTime, float.MaxValue, firedEvents);
				lastTime = -1f;
			}
			fire(lastTime, time, firedEvents);
		}

		void fire(float lastTime, float time, List<Event> firedEvents)
		{
			for (int i = 0; i < timelineEvents.Count; i++)
			{
				float t = timelineEvents[i].time;
				if (lastTime < t && t <= time)
					firedEvents.Add(timelineEvents[i]);
			}
		}
	}

	public class SkeletonData
	{
		internal List<EventData> events = new List<EventData>();
		internal List<Animation> animations = new List<Animation>();

		public Animation FindAnimation(string animationName)
		{
			// A null name just finds nothing here; spine-csharp throws ArgumentNullException.
			for (int i = 0; i < animations.Count; i++)
			{
				if (animations[i].name == animationName)
					return animations[i];
			}
			return null;
		}

		internal EventData FindEvent(string eventDataName)
		{
			for (int i = 0; i < events.Count; i++)
			{
				if (events[i].Name == eventDataName)
					return events[i];
			}
			return null;
		}
	}

	public class AnimationStateData
	{
		public SkeletonData skeletonData;

		internal AnimationStateData(SkeletonData skeletonData)
		{
			this.skeletonData = skeletonData;
		}
	}

	// reads the parts of a Spine JSON skeleton file that the stand-in uses
	internal static class SkeletonJson
	{
		public static SkeletonData ReadSkeletonData(string json)
		{
			SkeletonData skeletonData = new SkeletonData();
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				JsonElement root = doc.RootElement;
				JsonElement element;
				if (root.TryGetProperty("events", out element))
				{
					foreach (JsonProperty e in element.EnumerateObject())
						skeletonData.events.Add(new EventData(e.Name));
				}
				if (root.TryGetProperty("animations", out element))
				{
					foreach (JsonProperty a in element.EnumerateObject())
						skeletonData.animations.Add(readAnimation(a.Name, a.Value, skeletonData));
				}
			}
			return skeletonData;
		}

		static Animation readAnimation(string name, JsonElement map, SkeletonData skeletonData)
		{
			// Only bone, slot and event keys set the duration; Spine's reader also counts ik,
			// deform and draw-order keys.
			float duration = 0;
			List<Event> timelineEvents = new List<Event>();
			JsonElement element;
			// key times of the bone and slot timelines
			foreach (string group in new string[] { "bones", "slots" })
			{
				if (!map.TryGetProperty(group, out element)) continue;
				foreach (JsonProperty target in element.EnumerateObject())
				{
					foreach (JsonProperty timeline in target.Value.EnumerateObject())
					{
						if (timeline.Value.ValueKind != JsonValueKind.Array) continue;
						foreach (JsonElement key in timeline.Value.EnumerateArray())
							duration = System.Math.Max(duration, keyTime(key));
					}
				}
			}
			if (map.TryGetProperty("events", out element))
			{
				foreach (JsonElement key in element.EnumerateArray())
				{
					// Event keys' int, float and string values are skipped; spine-csharp reads
					// them.
					string eventName = key.GetProperty("name").GetString();
					EventData eventData = skeletonData.FindEvent(eventName);
					if (eventData == null)
						throw new System.Exception("Event not found: " + eventName);
					float time = keyTime(key);
					timelineEvents.Add(new Event(time, eventData));
					duration = System.Math.Max(duration, time);
				}
				timelineEvents.Sort(delegate (Event x, Event y) { return x.time.CompareTo(y.time); });
			}
			return new Animation(name, timelineEvents, duration);
		}

		static float keyTime(JsonElement key)
		{
			JsonElement time;
			return key.TryGetProperty("time", out time) ? time.GetSingle() : 0f;
		}
	}
}
