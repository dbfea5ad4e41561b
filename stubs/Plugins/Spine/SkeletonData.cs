// Stand-in for the Spine runtime (namespace Spine): the skeleton, its data, animations, events and
// atlas pages, as plain holders of their values. Written from the project's callers.
using System.Collections.Generic;

namespace Spine
{
	/// <summary>An animation known by name; Duration is where a non-looping track entry completes.</summary>
	public class Animation
	{
		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; private set; }
		public float Duration { get; set; }

		public override string ToString() { return Name; }
	}

	public class SkeletonData
	{
		readonly List<Animation> animations = new List<Animation>();

		public string Name { get; set; }
		public List<Animation> Animations { get { return animations; } }

		/// <summary>Null when the data holds no animation of that name.</summary>
		public Animation FindAnimation(string animationName)
		{
			return animations.Find(a => a.Name == animationName);
		}
	}

	public class Skeleton
	{
		public Skeleton(SkeletonData data)
		{
			Data = data ?? new SkeletonData();
		}

		public SkeletonData Data { get; private set; }
		public float X { get; set; }
		public float Y { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;
		public float R { get; set; } = 1f;
		public float G { get; set; } = 1f;
		public float B { get; set; } = 1f;
		public float A { get; set; } = 1f;
		public float Time { get; set; }

		public void Update(float delta)
		{
			Time += delta;
		}
	}

	public class EventData
	{
		public EventData(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }
	}

	public class Event
	{
		public Event(float time, EventData data)
		{
			Time = time;
			Data = data;
		}

		public EventData Data { get; private set; }
		public float Time { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }

		public override string ToString() { return Data != null ? Data.Name : base.ToString(); }
	}

	/// <summary>One page of a texture atlas, as TextureLoader receives it.</summary>
	public class AtlasPage
	{
		public string name;
		public int width;
		public int height;
		public object rendererObject;
	}
}
