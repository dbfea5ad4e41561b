using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	/// <summary>
	/// 선수 카드 목록의 개별 셀의 동작을 규정하는 클래스. 일반적인 펭글 리스트와 달리 빈 공간을 표시하기 위해 비지 않은 모습을 만들어두고 Data 값을 null로 만들면 여기서 비게 만들 수 있도록 정의했다.
	/// </summary>
	public class PlayerCardSlot : ListItem {
		[SerializeField] private GameObject playerCardPrefab;
		[SerializeField] private GameObject slot;
		/// <summary>이 배팅 슬롯에 연결할 필드 이름</summary>
		[SerializeField] private string playerIdFieldName;
		[SerializeField] private string playerOriginIdFieldName;
		[SerializeField] private bool    enableCollider = true;

		private PlayerRenderer    card;
		private FieldAccessor playerIdAccessor;
		private FieldAccessor playerOriginIdAccessor;

		public PlayerRenderer Card { get {
			if (!card) {
				// The card is created lazily on first access under the slot object, so Selected,
				// Grayed or data changes all create it on demand.
				card = playerCardPrefab.Instantiate(slot.transform).GetComponent<PlayerRenderer>();
				// When the card's collider is off, presses reach this slot instead and are
				// forwarded by OnPress and OnLongPress.
				card.GetComponent<Collider>().enabled = enableCollider;
			}
			return card;
		}}

		public override bool Selected {
			set { Card.Selected = value; }
		}

		public override bool Grayed {
			set { Card.Grayed = value; }
		}

		/// <summary>
		/// Data에서 선수 id를 얻어낸다.
		/// </summary>
		private object GetPlayerId(object value) {
			if (!string.IsNullOrEmpty(playerIdFieldName)) {
				if (playerIdAccessor == null) {
					// The accessor is built from the type of the first value seen and reused, so
					// every later value must be of that same type.
					playerIdAccessor = FieldAccessor.Create(value.GetType(), playerIdFieldName);
				}
				if (playerIdAccessor != null) {
					return playerIdAccessor.GetValue(value);
				}
			}
			return null;
		}

		private object GetPlayerOriginId(object value)
		{
			if (!string.IsNullOrEmpty(playerOriginIdFieldName))
			{
				if (playerOriginIdAccessor == null)
				{
					playerOriginIdAccessor = FieldAccessor.Create(value.GetType(), playerOriginIdFieldName);
				}
				if (playerOriginIdAccessor != null)
				{
					return playerOriginIdAccessor.GetValue(value);
				}
			}
			return null;
		}

		internal override void OnDataChange(object value) {
			if (value != null) {
				object    data = null;

				// Recognised player types are passed through unchanged; anything else is read
				// through the configured field names.
				if (value is LineupPlayer || value is Player || value is PlayerOrigin || value is IngamePlayer || value is UnknownPlayer) {
					data = value;
				} else {
					object playerId = GetPlayerId(value);
					object playerOriginId = GetPlayerOriginId(value);

					if (playerId != null && playerOriginId == null) { // 선수 정보만 넘긴 경우
						if (playerId is Player) {
							data = playerId as Player;
						}
						else if (playerId.GetType() == typeof(long))
						{ // 예전 방식
							// A long id is resolved through CommonData and may yield null, leaving
							// the card empty.
							data = CommonData.FindPlayer((long)playerId);
						}
					} else if (playerId != null && playerOriginId != null)
					{ // 선수 ID와 원본 ID를 모두 넘긴 경우 UnknownPlayer로 만든다.
						// Both ids must be longs here, otherwise the unboxing cast throws.
						var lineupPlayerId = (long)playerId;
						data = new UnknownPlayer(lineupPlayerId, (long)playerOriginId);
					}
					else if (playerOriginId != null) {
						data = CommonData.FindPlayerOrigin((long)playerOriginId);
					}
				}

				Card.GetComponent<DataHolder>().Data = data;
			}
			else
			{
				Card.GetComponent<DataHolder>().Data = null;
			}
		}

		private void OnPress(bool pressed) {
			// Only forwards when the card's own collider is disabled, so input is never delivered
			// twice.
			if(!enableCollider) {
				Card.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
			}
		}

		private void OnLongPress() {
			if(!enableCollider) {
				Card.SendMessage("OnLongPress", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
