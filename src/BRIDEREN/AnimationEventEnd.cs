using UnityEngine;

namespace BRIDEREN {
	/// <summary>
	/// Hands the end event of an animation clip to whoever set aniEventEnd.
	/// </summary>
	public class AnimationEventEnd : MonoBehaviour {
		public delegate void AniEventEnd();

		public AniEventEnd aniEventEnd;

		/// <summary>
		/// Called by the clip's animation event; with no handler set it does nothing.
		/// </summary>
		public void Animation_End() {
			if (aniEventEnd != null) {
				aniEventEnd();
			}
		}
	}
}
