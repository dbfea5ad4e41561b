/*
 * Shows the daily-attendance reward grid, stamping today's reward and marking the next day. The
 * parameterless Open fetches the rewards through HttpApi.GetDailyAttendance and passes the
 * response to the other Open. That Open resets bShowStamp, so escape is ignored until a stamp
 * coroutine has run. OnRender_Day starts StampTween for today's cell. The receiving flag picks
 * either an animated stamp with sound or an instant one, and both end by redrawing with
 * OnRedraw_Day and enabling close.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Valvador;

namespace BRIDEREN
{
	public class DailyLoginPopup : NGUIPopup
	{
		[SerializeField]
		float duration = 1.0f;
		[SerializeField]
		float delay = 1.0f;

		private DailyAttendanceRewards attendanceRewards;
		private bool bShowStamp = false;

		public void Open()
		{
			UIManager.Instance.WaitForResponse<DailyAttendanceRewards>(HttpApi.GetDailyAttendance(), (res) =>
			{
				Open(res);
			});
		}

		public PopupState Open(DailyAttendanceRewards attendanceRewards)
		{
			this.attendanceRewards = attendanceRewards;
			// Escape stays blocked until StampTween sets this back to true.
			this.bShowStamp = false;

			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			Find<DataGridPanel>("Info/Grid").RenderItem = OnRender_Day;
			Find<DataGridPanel>("Info/Grid").AddChildEventListener(new DataEvents()
			{
				OnPress = NPBUIManager.Instance.OnPress_ItemInfo
			});
		}

		protected override void OnShow()
		{
			Find<DataHolder>("Info/Grid").Data = attendanceRewards.rewards;
			// While a reward is being received, the close button waits for the stamp animation.
			Find<UIButton>("Info/Frame/Close").isEnabled = !attendanceRewards.receiving;
		}

		private void OnDisable()
		{
			Find<DataHolder>("Info/Grid").Data = null;
		}

		private IEnumerator StampTween(GameObject go)
		{
			TweenScale tween = UIUtils.Find<TweenScale>(go, "IconGet");

			// When receiving is false today's reward is already stamped, so it is shown
			// immediately. Yielding one frame keeps Redraw out of the render callback that started
			// this coroutine.
			if (attendanceRewards.receiving == false)
			{
				UIUtils.Find<Transform>(go, "IconGet").localScale = Vector3.one;
				UIUtils.Find(go, "IconGet").SetActive(true);

				yield return null;
				Find<DataGridPanel>("Info/Grid").Redraw(OnRedraw_Day);
			}
			else
			{
				float duration = this.duration;

				tween.duration = duration;

				yield return new WaitForSeconds(delay);

				tween.ResetToBeginning();
				tween.PlayForward();
				// With duration 1 and delay 1, the effect, sound and redraw happen about 1.5 s
				// after the cell rendered.
				yield return new WaitForSeconds(duration * 0.5f);

				UIUtils.Find<EffectManager>(go, "IconGet").Set(true);
				SoundManager.Instance.PlaySoundByKey("REWARD_GET_02");
				Find<DataGridPanel>("Info/Grid").Redraw(OnRedraw_Day);
			}

			bShowStamp = true;
			Find<UIButton>("Info/Frame/Close").isEnabled = true;
		}

		private void OnRender_Day(GameObject go, object value)
		{
			DailyAttendanceReward data = (DailyAttendanceReward)value;

			ItemData itemData = CommonData.gameData.GetItemData(data.id);
			TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Item"), itemData);

			UIUtils.Find<UILabel>(go, "Amount").text = data.amount.ToString("N0");
			UIUtils.Find<UILabel>(go, "Day").text = data.day.ToString();

			if (attendanceRewards.todayReward == data.day)
			{
				UIUtils.Find<Transform>(go, "IconGet").localScale = Vector3.zero;
				UIUtils.Find(go, "IconGet").SetActive(true);
				// Started on UIManager rather than this popup, so it is not tied to this popup's
				// GameObject.
				UIManager.Instance.StartCoroutine(StampTween(go));
			}
			else
			{
				UIUtils.Find<Transform>(go, "IconGet").localScale = Vector3.one;
				UIUtils.Find(go, "IconGet").SetActive(attendanceRewards.todayReward > data.day);
			}
		}

		private void OnRedraw_Day(GameObject go, object value)
		{
			DailyAttendanceReward data = (DailyAttendanceReward)value;

			// With 7 rewards and todayReward 3, only day 4 shows IconNext. With todayReward 7,
			// none does.
			if (attendanceRewards.todayReward < attendanceRewards.rewards.Count)
			{
				UIUtils.Find(go, "IconNext").SetActive(attendanceRewards.todayReward + 1 == data.day);
			}
			else
			{
				UIUtils.Find(go, "IconNext").SetActive(false);
			}
		}

		internal override void OnEscapePressed()
		{
			if (bShowStamp)
			{
				Close();
			}
		}
	}
}
