/*
 * Shows a grid of login-event rewards in which today's cell gets an animated "IconGet" stamp and
 * the following day gets an "IconNext" marker. Open stores the rewards and sets skipGetTween and
 * bShowStamp before ShowPopup runs OnFirstShow and OnShow. The grid calls OnRender_Day for each
 * cell. The cell whose day equals todayReward starts StampTween, which later calls Redraw with
 * OnRedraw_Day and enables the close button. Escape closes the popup only after bShowStamp is set.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Valvador;

namespace BRIDEREN
{
	public class DailyLoginEventPopup : NGUIPopup
	{
		[SerializeField]
		float duration = 1.0f;
		[SerializeField]
		float delay = 1.0f;

		private LoginEventRewards loginEventRewards;
		/// <summary>
		/// When true, today's stamp is placed at full size with no animation. StampTween sets it
		/// after its first run, so any later render of today's cell takes the instant path.
		/// </summary>
		private bool skipGetTween;
		private bool bShowStamp = false;

		public PopupState Open(LoginEventRewards loginEventRewards)
		{
			this.loginEventRewards = loginEventRewards;
			// With no reward for today no stamp runs, so close works at once.
			this.skipGetTween = !loginEventRewards.rewards.Exists(r => r.day == loginEventRewards.todayReward);
			this.bShowStamp = this.skipGetTween;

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
			Find<UILabel>("Info/EndDate").text = string.Format(Localization.Get("dailylogin_event_popup_text01"), loginEventRewards.endDtm.ToString("yyyy.MM.dd HH:mm"));

			Find<DataHolder>("Info/Grid").Data = loginEventRewards.rewards;
			// The close button stays disabled until StampTween finishes, unless no cell matches
			// today.
			Find<UIButton>("Info/Frame/Close").isEnabled = skipGetTween;

			Find<UITexture>("Info/Frame/BG").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("background", loginEventRewards.imageName);
		}

		private void OnDisable()
		{
			Find<DataHolder>("Info/Grid").Data = null;
		}

		private IEnumerator StampTween(GameObject go)
		{
			TweenScale tween = UIUtils.Find<TweenScale>(go, "IconGet");

			// Instant path: puts the stamp at full scale, undoing the zero scale that OnRender_Day
			// set.
			if (skipGetTween)
			{
				UIUtils.Find<Transform>(go, "IconGet").localScale = Vector3.one;
				UIUtils.Find(go, "IconGet").SetActive(true);

				// StartCoroutine runs this method synchronously up to its first yield. Yielding
				// one frame keeps Redraw from being called from inside the OnRender_Day callback
				// that started it.
				yield return null;
				Find<DataGridPanel>("Info/Grid").Redraw(OnRedraw_Day);
			}
			else
			{
				// With duration 1 and delay 1, the tween starts after 1 s. The effect, sound and
				// redraw follow 0.5 s later, about 1.5 s after the cell rendered.
				float duration = this.duration;

				tween.duration = duration;

				yield return new WaitForSeconds(delay);

				tween.ResetToBeginning();
				tween.PlayForward();
				yield return new WaitForSeconds(duration * 0.5f);

				UIUtils.Find<EffectManager>(go, "IconGet").Set(true);
				SoundManager.Instance.PlaySoundByKey("REWARD_GET_01");
				Find<DataGridPanel>("Info/Grid").Redraw(OnRedraw_Day);
			}

			// Both paths end here, so escape and the close button work only after the stamp is in
			// place.
			bShowStamp = true;
			skipGetTween = true;
			Find<UIButton>("Info/Frame/Close").isEnabled = true;
		}

		private void OnRender_Day(GameObject go, object value)
		{
			LoginEventReward data = (LoginEventReward)value;

			ItemData itemData = CommonData.gameData.GetItemData(data.id);
			TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Item"), itemData);

			UIUtils.Find<UILabel>(go, "Amount").text = data.amount.ToString("N0");
			UIUtils.Find<UILabel>(go, "Day").text = data.day.ToString();

			// Today's cell starts at zero scale for the stamp tween. Earlier days show the stamp
			// at once, and later days hide it.
			if (loginEventRewards.todayReward == data.day)
			{
				UIUtils.Find<Transform>(go, "IconGet").localScale = Vector3.zero;
				UIUtils.Find(go, "IconGet").SetActive(true);
				// Runs on UIManager, so the coroutine is not tied to this popup's own GameObject.
				UIManager.Instance.StartCoroutine(StampTween(go));
			}
			else
			{
				UIUtils.Find<Transform>(go, "IconGet").localScale = Vector3.one;
				UIUtils.Find(go, "IconGet").SetActive(loginEventRewards.todayReward > data.day);
			}
		}

		private void OnRedraw_Day(GameObject go, object value)
		{
			LoginEventReward data = (LoginEventReward)value;

			// With 7 rewards and todayReward 3, IconNext appears on day 4. With todayReward 7 no
			// cell shows it. This assumes the days are numbered 1 to Count.
			if (loginEventRewards.todayReward < loginEventRewards.rewards.Count)
			{
				UIUtils.Find(go, "IconNext").SetActive(loginEventRewards.todayReward + 1 == data.day);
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
