// Stand-in for the Spine Unity runtime (namespace Spine.Unity): the skeleton components, the data
// asset and the yield instruction that waits for a track entry. Nothing is drawn; the animation state
// runs on the engine's frames. Written from the project's callers.
using System;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		public TextAsset skeletonJSON;
		public float scale = 0.01f;

		[NonSerialized] SkeletonData skeletonData;

		/// <summary>The data is made once per asset and kept; it holds no animation until one is added.</summary>
		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData == null)
				skeletonData = new SkeletonData { Name = name };
			return skeletonData;
		}
	}

	/// <summary>Builds no mesh in the stand-in; it exists for MeshGeneratorBuffers.</summary>
	public class MeshGenerator
	{
	}

	public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent, IHasSkeletonDataAsset
	{
		public SkeletonDataAsset skeletonDataAsset;
		[NonSerialized] public bool valid;
		[NonSerialized] public Skeleton skeleton;

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return skeleton;
			}
		}

		/// <summary>Always rebuilt here, so a copy made by Instantiate gets its own skeleton and state.</summary>
		public virtual void Awake()
		{
			Initialize(true);
		}

		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite)
				return;
			SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : null;
			skeleton = new Skeleton(data);
			valid = true;
		}
	}

	public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
	{
		[NonSerialized] public AnimationState state;
		public float timeScale = 1f;
		public bool loop;
		[SerializeField] string _animationName;

		public event UpdateBonesDelegate UpdateLocal;
		public event UpdateBonesDelegate UpdateWorld;
		public event UpdateBonesDelegate UpdateComplete;

		public AnimationState AnimationState { get { return state; } }

		/// <summary>Setting a name plays it on track 0 (looping as loop says); empty clears track 0.</summary>
		public string AnimationName
		{
			get
			{
				TrackEntry entry = state != null ? state.GetCurrent(0) : null;
				return entry != null ? entry.Animation.Name : _animationName;
			}
			set
			{
				TrackEntry entry = state != null ? state.GetCurrent(0) : null;
				if (entry != null && entry.Animation.Name == value)
					return;
				_animationName = value;
				if (state == null)
					return;
				if (string.IsNullOrEmpty(value))
					state.ClearTrack(0);
				else
					state.SetAnimation(0, value, loop);
			}
		}

		public override void Initialize(bool overwrite)
		{
			if (valid && !overwrite)
				return;
			base.Initialize(overwrite);
			state = new AnimationState(skeleton.Data);
			if (!string.IsNullOrEmpty(_animationName))
				state.SetAnimation(0, _animationName, loop);
		}

		public virtual void Update()
		{
			if (!valid || state == null)
				return;
			float delta = Time.deltaTime * timeScale;
			skeleton.Update(delta);
			state.Update(delta);
			state.Apply(skeleton);
			if (UpdateLocal != null) UpdateLocal(this);
			if (UpdateWorld != null) UpdateWorld(this);
			if (UpdateComplete != null) UpdateComplete(this);
		}
	}

	/// <summary>Keeps a coroutine waiting until the entry completes (or ends without completing).</summary>
	public class WaitForSpineAnimationComplete : CustomYieldInstruction
	{
		bool done;

		public WaitForSpineAnimationComplete(TrackEntry trackEntry)
		{
			if (trackEntry == null)
			{
				done = true;
				return;
			}
			trackEntry.Complete += e => done = true;
			trackEntry.End += e => done = true;
		}

		public override bool keepWaiting { get { return !done; } }
	}
}
