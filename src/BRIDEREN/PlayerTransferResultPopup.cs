/*
 * Plays the animated result of a player transfer. Open looks up the updated player by the target's
 * id, shows the popup (OnShow resets every visual and turns the loading cover on) and starts
 * Step_1, which waits for the card texture and then plays the "Result" animation.
 * AniEvent_TransferResult starts NextStep, which stamps the title, turns on the loop effect,
 * reveals the three reward rows one at a time and finally shows the Next button. Escape and Next
 * both close the popup, but escape only once Next is visible.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerTransferResultPopup : NGUIPopup
	{
		[SerializeField]
		private Animator animator;

		[SerializeField]
		private float durationStamp = 0.5f;

		[SerializeField]
		private float delay = 0.3f;

		[SerializeField]
		private AnimationCurve curve_Stamp;

		[SerializeField]
		private UIGrid grid;

		private Player targetPlayer;
		private Player transferPlayer;
		private PlayerTransferInfo transferInfo;
		GameObject nextBtn;

		public PopupState Open(Player targetPlayer, PlayerTransferInfo transferInfo)
		{
			this.targetPlayer = targetPlayer;
			this.transferInfo = transferInfo;
			// targetPlayer supplies the "Prev" values and the player found in CommonData by the
			// same id supplies the "Cur" values.
			this.transferPlayer = CommonData.FindPlayer(targetPlayer.id);

			ShowPopup();

			StartCoroutine(Step_1());

			return state;
		}

		protected override void OnFirstShow()
		{
			nextBtn = Find("NextBtn");
			EventDelegate.Add(Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);
		}

		protected override void OnShow()
		{
			Reset();
			Find<EffectManager>("Card/LoadingCoverEffect").Set(true);
		}

		private void Reset()
		{
			// A zero scale hides the title until NextStep stamps it in.
			Find<Transform>("Title").localScale = new Vector3(0, 0, 1);
			Find<Transform>("Card").localScale = Vector3.one;
			Find<Transform>("Card").localPosition = Vector3.zero;
			nextBtn.SetActive(false);
			Find<EffectManager>("Card/LoadingCoverEffect").Set(false);
			Find<EffectManager>("Card/ResultBomEffect").Set(false);
			Find<EffectManager>("Card/ResultLoopEffect").Set(false);
			Find("List/Data/LimitPass").SetActive(false);
			Find("List/Data/ReTrainingTicket").SetActive(false);
			Find("List/Data/SkillBlockPack").SetActive(false);
		}

		private IEnumerator Step_1()
		{
			UITexture texture = Find<UITexture>("Card/Texture");
			TextureStyles.LargePlayerCard(texture, transferPlayer);
			TextureLoader loader = texture.GetComponent<TextureLoader>();
			// Waits one frame at a time until the card texture has finished downloading, then
			// removes the loading cover.
			while (loader.IsDownloading)
			{
				yield return null;
			}

			Find<EffectManager>("Card/LoadingCoverEffect").Set(false);

			// Playing from normalized time 0 restarts the animation even if it ran on an earlier
			// show.
			animator.Play("Result", 0, 0f);
			Find<EffectManager>("Card/ResultBomEffect").Set(true);
			SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS");
		}

		/// <summary>
		/// With the defaults the Next button appears 2.0 s after this starts: 0.5 s wait, 0.3 s
		/// delay, three 0.3 s reveal steps and a final 0.3 s delay.
		/// </summary>
		private IEnumerator NextStep()
		{
			yield return new WaitForSeconds(0.5f);
			// The title starts at 3x and shrinks to 1x over durationStamp along curve_Stamp.
			Find<Transform>("Title").localScale = new Vector3(3, 3, 1);
			TweenScale tweenVS = TweenScale.Begin(Find("Title"), durationStamp, Vector3.one);
			tweenVS.animationCurve = curve_Stamp;
			SoundManager.Instance.PlaySoundByKey("INGAME_VS");
			Find<EffectManager>("Card/ResultLoopEffect").Set(true);
			SoundManager.Instance.PlaySoundByKey("INHERITING_SUCCESS");

			yield return new WaitForSeconds(delay);

			// Waits for the reward rows to finish revealing before the final delay.
			yield return StartCoroutine(SetInfo_TransferEffect());

			yield return new WaitForSeconds(delay);
			nextBtn.SetActive(true);
		}

		private IEnumerator SetInfo_TransferEffect()
		{
			var go = Find("List/Data");
			UIUtils.Find<UILabel>(go, "LimitPass/Prev").text = targetPlayer.limitPassCount.ToString();
			UIUtils.Find<UILabel>(go, "LimitPass/Cur").text = transferPlayer.limitPassCount.ToString();

			// A null training reward is replaced on the shared transferInfo by an empty item so it
			// reads as zero.
			if (transferInfo.trainingReward == null)
			{
				transferInfo.trainingReward = new Item();
			}

			if (transferInfo.trainingReward.amount > 0)
			{
				UIUtils.Find<UILabel>(go, "ReTrainingTicket/Cur").text = transferInfo.trainingReward.amount.ToString();
			}
			// Exactly one of Cur or None is active, depending on whether the amount is above zero.
			UIUtils.Find(go, "ReTrainingTicket/Cur").SetActive(transferInfo.trainingReward.amount > 0);
			UIUtils.Find(go, "ReTrainingTicket/None").SetActive(transferInfo.trainingReward.amount <= 0);

			if (transferInfo.skillRewardMap != null && transferInfo.skillRewardMap.Count > 0)
			{
				// All skill rewards are summed into one number; rewards of 3 and 2 show as 5.
				var amount = 0;
				foreach (KeyValuePair<long, Item> item in transferInfo.skillRewardMap)
				{
					amount += item.Value.amount;
				}
				UIUtils.Find<UILabel>(go, "SkillBlockPack/Cur").text = amount.ToString();
				UIUtils.Find(go, "SkillBlockPack/Cur").SetActive(true);
				UIUtils.Find(go, "SkillBlockPack/None").SetActive(false);
			}
			else
			{
				UIUtils.Find(go, "SkillBlockPack/Cur").SetActive(false);
				UIUtils.Find(go, "SkillBlockPack/None").SetActive(true);
			}

			// Rows appear in the order limit pass, training ticket, skill pack, each with a grid
			// reposition, a sound and a delay.
			UIUtils.Find(go, "LimitPass").SetActive(true);
			grid.repositionNow = true;

			SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS_RESULT");
			yield return new WaitForSeconds(delay);

			UIUtils.Find(go, "ReTrainingTicket").SetActive(true);
			grid.repositionNow = true;

			SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS_RESULT");
			yield return new WaitForSeconds(delay);

			UIUtils.Find(go, "SkillBlockPack").SetActive(true);
			grid.repositionNow = true;

			SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS_RESULT");
			yield return new WaitForSeconds(delay);
		}

		/// <summary>
		/// NextStep starts only from here; until it runs, the Next button stays hidden and escape
		/// does nothing.
		/// </summary>
		public void AniEvent_TransferResult()
		{
			StartCoroutine(NextStep());
		}

		private void OnClick_NextBtn()
		{
			Close();
		}

		internal override void OnEscapePressed()
		{
			// Escape is ignored until the Next button is shown.
			if (nextBtn.activeInHierarchy)
			{
				OnClick_NextBtn();
			}
		}
	}
}
