// Stand-in for the Spine runtime (an animation renderer: not rebuilt). It draws nothing; it keeps the
// animation each track plays, and the ones queued after it, by name.
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		public string Name;
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Delay;
	}

	public class Skeleton
	{
		public bool flipX;
		public bool flipY;
	}

	public class AnimationState
	{
		readonly Dictionary<int, TrackEntry> m_Current = new Dictionary<int, TrackEntry>();
		readonly Dictionary<int, List<TrackEntry>> m_Queue = new Dictionary<int, List<TrackEntry>>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = new TrackEntry { Animation = new Animation { Name = animationName }, Loop = loop };
			m_Current[trackIndex] = entry;
			m_Queue.Remove(trackIndex);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			if (!m_Current.ContainsKey(trackIndex)) return SetAnimation(trackIndex, animationName, loop);
			var entry = new TrackEntry { Animation = new Animation { Name = animationName }, Loop = loop, Delay = delay };
			if (!m_Queue.ContainsKey(trackIndex)) m_Queue[trackIndex] = new List<TrackEntry>();
			m_Queue[trackIndex].Add(entry);
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			return m_Current.TryGetValue(trackIndex, out entry) ? entry : null;
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : UnityEngine.MonoBehaviour
	{
		public Spine.AnimationState state = new Spine.AnimationState();
		public Spine.Skeleton skeleton = new Spine.Skeleton();
	}
}
