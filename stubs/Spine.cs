// Stand-in for the Spine runtime (an animation renderer: not rebuilt). It draws nothing; it keeps the
// animation each track plays, by name. No animation plays to its end here, so AddAnimation queues
// nothing: it only starts a track that plays nothing yet.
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
	}

	public class Skeleton
	{
		public bool flipY;
	}

	public class AnimationState
	{
		readonly Dictionary<int, TrackEntry> m_Current = new Dictionary<int, TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = new TrackEntry { Animation = new Animation { Name = animationName } };
			m_Current[trackIndex] = entry;
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			if (!m_Current.ContainsKey(trackIndex)) return SetAnimation(trackIndex, animationName, loop);
			return new TrackEntry { Animation = new Animation { Name = animationName } };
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
