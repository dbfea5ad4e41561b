/*
 * Shows a player detail view by creating an info renderer prefab under pos, or under this
 * transform, the first time it is needed. Data is then passed to that renderer's DataHolder. Every
 * property and OnDataChange call Initialize first, so they work even before Awake.
 */
namespace BRIDEREN
{
	using Valvador;
	using UnityEngine;

	/// <summary>
	/// 선수 상세
	/// </summary>
	public class PlayerDetail : DataRenderer
	{
		[SerializeField]
		private GameObject playerInfoPrefab;
		[SerializeField]
		private Transform pos;
		[SerializeField]
		private bool bShowToggleButton = true;
		[SerializeField]
		private bool enableCollider = true;
		private PlayerInfoRenderer infoRenderer;

		[SerializeField]
		private bool enableSkillEffectCamera = true;

		public PlayerInfoToggleState ToggleState {
			get {
				Initialize();
				return infoRenderer.ToggleState;
			}
			set {
				Initialize();
				infoRenderer.ToggleState = value;
			}
		}

		// 선수 카드
		public PlayerRenderer Card {
			get {
				Initialize();
				return infoRenderer.Card;
			}
		}

		// 선수 정보
		public PlayerInfoRenderer InfoRenderer
		{
			get
			{
				Initialize();
				return infoRenderer;
			}
		}

		// 초기화
		private void Awake()
		{
			Initialize();
		}

		private void Initialize() {
			// The null check makes the instantiation happen only once.
			if (infoRenderer == null) {
				if (pos == null) pos = transform;

				infoRenderer = playerInfoPrefab.Instantiate(pos).GetComponent<PlayerInfoRenderer>();
				infoRenderer.SetActiveToggleButton(bShowToggleButton);

				// With a BoxCollider here, enableCollider turns on either this collider or the
				// card's collider, never both; without one, the card's collider stays on.
				var collider = GetComponent<BoxCollider>();
				if (collider != null) {
					collider.enabled = enableCollider;
					infoRenderer.Card.GetComponent<BoxCollider>().enabled = !enableCollider;
				} else {
					infoRenderer.Card.GetComponent<BoxCollider>().enabled = true;
				}
			}
		}

		internal override void OnDataChange(object value) {
			Initialize();
			infoRenderer.GetComponent<DataHolder>().Data = value;
		}
	}
}
