namespace BRIDEREN {
	public class AnimationEvent_BingoView : AnimationEventEnd {
		public AniEventEnd aniEvent_OpenEnd;
		public AniEventEnd aniEvent_CloseEnd;

		/// <summary>
		/// 빙고 화면이 픽업되는 에니메이션을 처리한다.
		/// </summary>
		public void Animation_OpenEnd() {
			// Callers subscribe to this; with no handler set, the animation event does nothing.
			if (aniEvent_OpenEnd != null) {
				aniEvent_OpenEnd();
			}
		}

		/// <summary>
		/// 빙고 화면이 치워지는 에니메이션을 처리한다.
		/// </summary>
		public void Animation_CloseEnd() {
			if (aniEvent_CloseEnd != null) {
				aniEvent_CloseEnd();
			}
		}
	}
}
