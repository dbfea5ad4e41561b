/*
 * Holds serializable fade settings: start and end values, duration, start delay and an easing
 * curve.
 */
using System;
namespace BRIDEREN
{
	[Serializable]
    public class FadeIn_Data{
		
		public float from;
		public float to = 1f;
		public float duration = 0.5f;
		public float delay = 0.2f;
		public UnityEngine.AnimationCurve animationCurve = new UnityEngine.AnimationCurve(new UnityEngine.Keyframe(0, 0, 0, 1), new UnityEngine.Keyframe(1, 1, 1, 0) );

	}
}
