// Stand-in for spine-unity's SkeletonDataAsset, SkeletonRenderer and SkeletonAnimation (3.x).
// Every skeleton uses one blank placeholder skeleton data file, src/Assets/Resources/spine/placeholder_skeleton.json
// (Resources.Load("spine/placeholder_skeleton") as TextAsset). SkeletonAnimation.Update advances its state by
// Time.deltaTime * timeScale (and the state's own TimeScale), then applies it, which raises the events.
using UnityEngine;
using Spine;

namespace Spine.Unity
{
	public class SkeletonDataAsset
	{
		internal const string PlaceholderPath = "spine/placeholder_skeleton";
		static readonly SkeletonDataAsset placeholder = new SkeletonDataAsset();

		SkeletonData skeletonData;

		internal static SkeletonDataAsset Placeholder { get { return placeholder; } }

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData != null)
				return skeletonData;
			TextAsset json = Resources.Load(PlaceholderPath) as TextAsset;
			if (json == null)
			{
				if (!quiet)
					Debug.LogError("SkeletonDataAsset: missing " + PlaceholderPath + ", skeletons play blank animations");
				return new SkeletonData();
			}
			skeletonData = SkeletonJson.ReadSkeletonData(json.text);
			return skeletonData;
		}
	}

	public class SkeletonRenderer : MonoBehaviour
	{
		SkeletonDataAsset _skeletonDataAsset;
		Skeleton _skeleton;

		public SkeletonDataAsset skeletonDataAsset
		{
			get { return _skeletonDataAsset != null ? _skeletonDataAsset : SkeletonDataAsset.Placeholder; }
			set { _skeletonDataAsset = value; }
		}

		public Skeleton skeleton
		{
			get
			{
				if (_skeleton == null)
					_skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
				return _skeleton;
			}
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		AnimationState _state;
		public float timeScale = 1;

		public AnimationState state
		{
			get
			{
				if (_state == null)
					_state = new AnimationState(new AnimationStateData(skeleton.Data));
				return _state;
			}
		}

		void Update()
		{
			float deltaTime = Time.deltaTime * timeScale;
			state.Update(deltaTime);
			state.Apply(skeleton);
		}
	}
}
