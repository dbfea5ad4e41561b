/*
 * Shows panels with the active skills and characteristic of the current pitcher and batter; the
 * batter goes to the right- or left-handed panel according to GetHitHand against the pitcher's
 * hand. Refresh rebuilds a panel only when its content differs from what was stored last, and the
 * hide calls compare against those stored SkillInfo values. Hiding collects panels into a list and
 * fades them out through the HideSkills coroutine, timed in real time against the deadline
 * hideWhen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	public class SkillInfoLayer : UILayer
	{
		[SerializeField] int margin = 20;
		[SerializeField] float hideDelay = 2f;

		GameObject pitcher;
		GameObject rhb;
		GameObject lhb;

		/// <summary>
		/// Panels queued for fading out or in the middle of fading out.
		/// </summary>
		List<GameObject> hiding = new List<GameObject>();
		SkillInfo pitcherSkill = new SkillInfo();
		SkillInfo rhbSkill = new SkillInfo();
		SkillInfo lhbSkill = new SkillInfo();

        float tweenDuration;
		/// <summary>
		/// Real-time deadline for the current hide; Refresh resets it to 0, which lets
		/// HideIfChanged act again.
		/// </summary>
		float hideWhen;

        IngameState ingameState;

		public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }

		public void Init(IngameState ingameState)
		{
			this.ingameState = ingameState;

			pitcher = Find("Pitcher");
			rhb = Find("BatterR");
			lhb = Find("BatterL");

			tweenDuration = Mathf.Max(pitcher.GetTweenDuration(), rhb.GetTweenDuration(), lhb.GetTweenDuration());

			pitcher.SetActive(false);
			rhb.SetActive(false);
			lhb.SetActive(false);
		}

		public void Show() {
			base.gameObject.SetActive(true);
		}

		public void Hide() {
			base.gameObject.SetActive(false);
		}

		public float HideTimeRemains
		{
			get { return hideWhen == 0f ? 0f : Mathf.Max(hideWhen - Time.realtimeSinceStartup, 0f); }
		}

		/// <summary>
		/// Deactivates and forgets the queued panels at once. Callers outside the coroutine stop it
		/// first so it cannot act on a list refilled later; HideSkills itself passes false.
		/// </summary>
		void ClearHiding(bool stopCoroutine)
		{
			if (hiding.Count > 0)
			{
				if (stopCoroutine)
				{
					StopCoroutine("HideSkills");
				}

				hiding.ForEach(go => go.SetActive(false));
				hiding.Clear();
			}
		}

		/// <summary>
		/// With force, every panel with content is queued; otherwise only panels whose stored info
		/// no longer matches the current players. Queued panels have their stored info cleared, so
		/// the next Refresh draws them again.
		/// </summary>
		void CollectHide(bool force)
		{
			var pitcher = ingameState.Pitcher;
			var batter = ingameState.Batter;
			HitHand hitHand = batter.GetHitHand(pitcher.pitchHand);

			ClearHiding(true);

			if (!pitcherSkill.IsEmpty)
			{
				if (force || !pitcherSkill.Equals(new SkillInfo(pitcher)))
				{
					hiding.Add(this.pitcher);
					pitcherSkill.Clear();
				}
			}

			if (!rhbSkill.IsEmpty)
			{
				if (force || !rhbSkill.Equals(new SkillInfo(hitHand == HitHand.RIGHT ? batter : null)))
				{
					hiding.Add(rhb);
					rhbSkill.Clear();
				}
			}

			if (!lhbSkill.IsEmpty)
			{
				if (force || !lhbSkill.Equals(new SkillInfo(hitHand == HitHand.LEFT ? batter : null)))
				{
					hiding.Add(lhb);
					lhbSkill.Clear();
				}
			}
		}

		public void Refresh()
		{
			ClearHiding(true);

			var pitcher = ingameState.Pitcher;
			var batter = ingameState.Batter;
			HitHand hitHand = batter.GetHitHand(pitcher.pitchHand);

			var pitcherInfo = new SkillInfo(pitcher);
			var rhbInfo = new SkillInfo(hitHand == HitHand.RIGHT ? batter : null);
			var lhbInfo = new SkillInfo(hitHand == HitHand.LEFT ? batter : null);
			
			int skillSlots = 3;

			pitcherSkill = RefreshSkill(this.pitcher, pitcherInfo, pitcherSkill, skillSlots);
			rhbSkill = RefreshSkill(this.rhb, rhbInfo, rhbSkill, skillSlots);
			lhbSkill = RefreshSkill(this.lhb, lhbInfo, lhbSkill, skillSlots);

			hideWhen = 0f;
		}

		/// <summary>
		/// Returns current, which becomes the stored state. Skill labels fill Skill0, Skill1 and so
		/// on, unused slots up to skillSlots are hidden, and the frame height is margin plus the
		/// heights of the visible labels; e.g. two 30-pixel labels with margin 20 give 80.
		/// </summary>
		SkillInfo RefreshSkill(GameObject go, SkillInfo current, SkillInfo old, int skillSlots)
		{
			if (current.IsEmpty)
			{
				go.SetActive(false);
			}
			else if (current.Equals(old) == false)
			{
				int height = 0;
				int index = 0;

				foreach (int skill in current.skills)
				{
					PlayerSkillProperty prop = CommonData.gameData.GetPlayerSkillProperty(skill);
					UILabel label = UIUtils.Find<UILabel>(go, "Table/Skill{0}", index++);
					label.text = prop.Name;
					label.gameObject.SetActive(true);
					height += label.height;
				}

				while (index < skillSlots)
				{
					UIUtils.Find(go, "Table/Skill{0}", index++).SetActive(false);
				}

				UILabel characteristic = UIUtils.Find<UILabel>(go, "Table/Characteristic");
				if (current.characteristic.HasValue) {
					CharacteristicProperty prop = CommonData.gameData.GetCharacteristicProperty((int)current.characteristic.Value);
					characteristic.text = prop.Name;
					characteristic.gameObject.SetActive(true);
					height += characteristic.height;
				} else {
					characteristic.gameObject.SetActive(false);
				}

				var frame = UIUtils.Find<UISprite>(go, "Frame");
				frame.height = margin + height;
				go.SetActive(true);
				UIUtils.Find<UITable>(go, "Table").Reposition();
				go.PlayAllTweeners(true, true);
			}

			return current;
		}

		public void HideIfChanged()
		{
			if (hideWhen <= 0f)
			{
				CollectHide(false);

				if (hiding.Count > 0)
				{
					HideAfter(0f);
				}
			}
		}

		public void BeginHide()
		{
			CollectHide(true);

			if (hiding.Count > 0)
			{
				HideAfter(hideDelay);
			}
		}

		/// <summary>
		/// sec is in game time, and dividing by timeScale gives real seconds, e.g. 1 s at timeScale
		/// 2 is 0.5 s. A pending hide is only ever moved earlier, never later.
		/// </summary>
		public void HideWithin(float sec)
		{
			float after = sec / Time.timeScale;

			if (hiding.Count > 0 && HideTimeRemains > after)
			{
				HideAfter(after);
			}
		}

		void HideAfter(float delay)
		{
			hideWhen = Time.realtimeSinceStartup + delay;
			StopCoroutine("HideSkills");
			StartCoroutine("HideSkills");
		}

        /// <summary>
        /// Fading starts tweenDuration before hideWhen so that it ends at the deadline; e.g. with a
        /// deadline 2 s away and 0.5 s tweens it waits 1.5 s.
        /// </summary>
        IEnumerator HideSkills()
		{
			float delay = Mathf.Max(hideWhen - Time.realtimeSinceStartup - tweenDuration, 0f);

			if (delay > 0f)
			{
				yield return new WaitForSecondsRealtime(delay);
			}

			hiding.ForEach(go => go.PlayAllTweeners(false, false));

			if (tweenDuration > 0f)
			{
				yield return new WaitForSecondsRealtime(tweenDuration);
			}

			ClearHiding(false);
		}

		class SkillInfo
		{
			public PlayerCharacteristic? characteristic;
			public List<int> skills = new List<int>();

			public SkillInfo(IngamePlayer player = null)
			{
				if (player != null)
				{

					var buffs = player.SkillBuff;

					if (player.IsCharacteristicActive)
					{
						characteristic = player.characteristic;
					}

					if (buffs != null)
					{
						// Each active buff is mapped to the code of the player skill in the slot
						// its buff type belongs to.
						skills = buffs.ConvertAll<int>(buff =>
							player.playerSkills[IngameBuffTypeUtils.GetSkillSlot(buff.type)].code);
					}
				}
			}

			public bool IsEmpty
			{
				get { return characteristic == null && skills.Count == 0; }
			}

			/// <summary>
			/// An empty info equals only another empty one. The characteristic must match in both
			/// value and presence, since GetValueOrDefault alone would treat null like the default
			/// value. Skill order is ignored: the counts must be equal and each of this info's
			/// skills must appear in the other.
			/// </summary>
			public bool Equals(SkillInfo other)
			{
				if (IsEmpty)
				{
					return other.IsEmpty;
				}

				if (characteristic.GetValueOrDefault() != other.characteristic.GetValueOrDefault()
					|| characteristic.HasValue ^ other.characteristic.HasValue)
				{
					return false;
				}

				if (skills.Count != other.skills.Count)
				{
					return false;
				}

				return skills.TrueForAll(other.skills.Contains);

			}

			public void Clear()
			{
				characteristic = null;
				skills.Clear();
			}
		}
	}
}
