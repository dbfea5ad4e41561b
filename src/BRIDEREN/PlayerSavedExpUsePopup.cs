/*
 * Lets the user spend a pool of saved experience on one player, previewing the gains step by step
 * before committing them. Each increase step works on resultPlayer, made from curPlayer.Copy(),
 * spends either enough exp to reach the next level or all that remains, and pushes an ExpUseData
 * so a decrease can undo it. Holding either button repeats its step from Update every dealyTime
 * seconds, tracked by pressingObj and checkTime. The level-up button posts the total addedExp, or,
 * when opened with a promote-guide reward, applies that reward and switches to the normal
 * saved-exp pool. The rewarded player's id is returned in ResultParam.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	/// <summary>
	/// One undoable step: the exp it spent, whether it crossed a level, and the ability gained at
	/// that level.
	/// </summary>
	public class ExpUseData
	{
		public bool isLevelUp;
		public int exp;
		public PlayerAbility addAbility;
	}

	public class PlayerSavedExpUsePopup : NGUIPopup
	{
		/// <summary>
		/// Seconds a button must be held before its step repeats, and the gap between later
		/// repeats.
		/// </summary>
		[SerializeField] float dealyTime = 0.3f;

		Player curPlayer;
		Player resultPlayer;
		/// <summary>
		/// Steps applied to resultPlayer, newest on top, so Pop undoes the latest one.
		/// </summary>
		Stack<ExpUseData> useExpData = new Stack<ExpUseData>();
		/// <summary>
		/// Exp still left in the pool; SetLevel_Increase lowers it and SetLevel_Decrease gives it
		/// back.
		/// </summary>
		int remainExp;
		/// <summary>
		/// Total exp spent in the preview; this is the amount sent on level-up.
		/// </summary>
		int addedExp;
		/// <summary>
		/// Time.time of the last press step; 0 together with a null pressingObj means no repeat is
		/// pending.
		/// </summary>
		float checkTime;
		PromoteGuideReward promoteGuideReward;
		/// <summary>
		/// Stays 0 unless the reward is applied, then holds that player's id for OnResult.
		/// </summary>
		long promoteGuideRewardPlayerID;
		GameObject pressingObj;

		/// <summary>
		/// The id is cleared on each Open so an earlier reward is not reported again.
		/// </summary>
		public PopupState Open(Player player, PromoteGuideReward promoteGuideReward = null)
		{
			curPlayer = player;
			this.promoteGuideReward = promoteGuideReward;
			promoteGuideRewardPlayerID = 0;

			ShowLayer();
			ResetData();
			SetInfo();

			if (promoteGuideReward != null)
			{
				StartCoroutine(Tutorial_UseExp());
			}

			return state;
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/ButtonInfo/ResetBtn").onClick, OnClick_ResetBtn);
			EventDelegate.Add(Find<UIButton>("Info/ButtonInfo/LevelUpBtn").onClick, OnClick_LevelUpBtn);
			UIEventListener.Get(Find("Info/ButtonInfo/DecreaseBtn")).onPress = OnPress_DecreaseBtn;
		}

		/// <summary>
		/// In reward mode the increase button answers clicks only, so holding it does nothing;
		/// PostPromoteGuideApplyReward later restores press handling.
		/// </summary>
		protected override void OnShow()
		{
			if (promoteGuideReward == null)
			{
				UIEventListener.Get(Find("Info/ButtonInfo/IncreaseBtn")).onPress = OnPress_IncreaseBtn;
				UIEventListener.Get(Find("Info/ButtonInfo/IncreaseBtn")).onClick = null;
			}
			else
			{
				UIEventListener.Get(Find("Info/ButtonInfo/IncreaseBtn")).onPress = null;
				UIEventListener.Get(Find("Info/ButtonInfo/IncreaseBtn")).onClick = OnClick_IncreaseBtn;
			}
		}

		protected override void OnDisableLayer()
		{
			Find<EffectManager>("Info/GaugeInfo/Effect").Set(false);
			Find<EffectManager>("Info/PlayerInfo/Effect").Set(false);
		}

		/// <summary>
		/// Example with dealyTime 0.3: a press at 1.0 steps at once, and the first frame at or
		/// after 1.3 steps again and sets checkTime to that frame's time. Releasing the button
		/// calls OnPress with pressed false, which clears pressingObj and stops the repeats.
		/// </summary>
		void Update()
		{
			if (0 < checkTime && (Time.time - checkTime) >= dealyTime && pressingObj != null)
			{
				if (pressingObj.name == "IncreaseBtn")
				{
					OnPress_IncreaseBtn(pressingObj, true);
				}
				else if (pressingObj.name == "DecreaseBtn")
				{
					OnPress_DecreaseBtn(pressingObj, true);
				}
			}
		}

		void SetInfo()
		{
			// While any step is applied, the preview player is shown instead of the original.
			Player player = resultPlayer != null ? resultPlayer : curPlayer;
			Find<UILabel>("Info/RemainExp").text = remainExp.ToString("N0");
			Find("Info/MaxLevel").SetActive(player.IsMaxLevel);
			SetPlayerInfo();
			SetGaugeInfo(player);
			SetButtonInfo();
		}

		void SetPlayerInfo()
		{
			GameObject OBJ = Find("Info/PlayerInfo");
			GameObject SLOT = OBJ.Find<PlayerCardSlot>("Slot").Card.gameObject;
			SLOT.GetComponent<DataHolder>().Data = resultPlayer != null ? resultPlayer : curPlayer;
			OBJ.Find<UILabel>("CurPP/Value").text = curPlayer.GetPP().ToString("N0");
			OBJ.Find("ResultPP").SetActive(resultPlayer != null);
			OBJ.Find<UILabel>("ResultPP/Value").text = resultPlayer != null ? resultPlayer.GetPP().ToString("N0") : string.Empty;
		}

		void SetGaugeInfo(Player player)
		{
			GameObject OBJ = Find("Info/GaugeInfo");
			var maxXp = CommonData.gameData.GetPlayerLevelExp(player.level);

			OBJ.Find<UILabel>("CurLevel").text = string.Format("Lv.{0}", player.level);
			// Level colour: green at max level, gold when the preview level is above the current
			// one, white otherwise.
			OBJ.Find<UILabel>("CurLevel").color = player.IsMaxLevel ? new Color32(96, 255, 0, 255) : (player.level > curPlayer.level ? new Color32(255, 208, 84, 255) : new Color32(255, 255, 255, 255));
			OBJ.Find<UILabel>("MaxLevel").text = string.Format("/{0}", player.maxLevel);
			OBJ.Find<UILabel>("Exp").text = string.Format("{0:N0}/{1:N0}", player.currentExp, maxXp);
			OBJ.Find<UILabel>("AddedExp").text = string.Format("+{0:N0}", addedExp);
			// The gauge is empty at max level; otherwise it is currentExp over the exp needed for
			// this level, so 300 of 1200 gives 0.25.
			OBJ.Find<UIProgressBar>("Gauge").value = player.IsMaxLevel ? 0.0f : (float)player.currentExp / (float)maxXp;

			OBJ.Find("AddedExp").SetActive(0 < addedExp);
			OBJ.Find("Max").SetActive(player.IsMaxLevel);
			OBJ.Find("Exp").SetActive(!player.IsMaxLevel);
		}

		void SetButtonInfo()
		{
			GameObject OBJ = Find("Info/ButtonInfo");
			OBJ.Find<UIButton>("DecreaseBtn").isEnabled = resultPlayer != null;
			// Increasing needs exp left in the pool and a shown player below max level.
			OBJ.Find<UIButton>("IncreaseBtn").isEnabled = 0 < remainExp && (resultPlayer != null ? !resultPlayer.IsMaxLevel : !curPlayer.IsMaxLevel);
			OBJ.Find<UIButton>("LevelUpBtn").isEnabled = resultPlayer != null;
			OBJ.Find<UIButton>("ResetBtn").isEnabled = resultPlayer != null;
		}

		/// <summary>
		/// The ability gained comes from resultPlayer.level mod 5, with separate cycles for batters
		/// and pitchers. It is called before AddLevel(1), so it uses the level being left: a batter
		/// at level 7 gets contact, because 7 % 5 = 2.
		/// </summary>
		PlayerAbility GetPlayerAbilityByLevelup()
		{
			PlayerAbility ability = new PlayerAbility();
			if (resultPlayer.IsBatter)
			{
				switch (resultPlayer.level % 5)
				{
				case 0:
					ability.running = 1;
					break;
				case 1:
					ability.batterFielding = 1;
					break;
				case 2:
					ability.contact = 1;
					break;
				case 3:
					ability.power = 1;
					break;
				case 4:
					ability.eye = 1;
					break;
				}
			}
			else
			{
				switch (resultPlayer.level % 5)
				{
				case 0:
					ability.pitcherFielding = 1;
					break;
				case 1:
					ability.stamina = 1;
					break;
				case 2:
					ability.control = 1;
					break;
				case 3:
					ability.movement = 1;
					break;
				case 4:
					ability.offspeed = 1;
					break;
				}
			}
			return ability;
		}

		void ResetData()
		{
			resultPlayer = null;
			useExpData.Clear();
			addedExp = 0;
			// The pool is the team's saved exp, or the reward's exp while a promote-guide reward
			// is pending.
			remainExp = promoteGuideReward == null ? CommonData.team.savedExp : promoteGuideReward.exp;
			pressingObj = null;
			checkTime = 0.0f;
		}

		/// <summary>
		/// Only the last step can be partial, because it empties remainExp. Any step left below the
		/// popped one was therefore a level-up that ended at 0 exp, which is why currentExp is set
		/// to 0. Emptying the stack resets everything, including resultPlayer.
		/// </summary>
		void SetLevel_Decrease()
		{
			SoundManager.Instance.PlaySoundByKey("COMMON_BTN_02");
			// Pop needs a non-empty stack; OnPress_DecreaseBtn checks the count before calling
			// here.
			ExpUseData data = useExpData.Pop();

			remainExp += data.exp;
			addedExp -= data.exp;
			if (useExpData.Count == 0)
			{
				ResetData();
			}
			else
			{
				resultPlayer.currentExp = 0;
				if (data.isLevelUp)
				{
					resultPlayer.AddLevel(-1);
				}
			}
			SetInfo();
		}

		/// <summary>
		/// The first step creates resultPlayer from curPlayer.Copy(); later steps change that same
		/// object.
		/// </summary>
		void SetLevel_Increase()
		{
			ExpUseData data = new ExpUseData();
			if (resultPlayer == null)
			{
				resultPlayer = curPlayer.Copy();
			}

			// At max level, any hold-repeat stops and no step is recorded.
			if (resultPlayer.IsMaxLevel)
			{
				pressingObj = null;
				checkTime = 0.0f;
				return;
			}
			else
			{
				SoundManager.Instance.PlaySoundByKey("COMMON_BTN_02");
			}

			// 레벨업 처리
			var maxXp = CommonData.gameData.GetPlayerLevelExp(resultPlayer.level);
			// Example: the level needs 1000, currentExp is 400 and remainExp is 900. Since 600 ≤
			// 900 the player levels up and 300 remains; if the next level needs 1100, the next
			// step adds those 300 as a partial step and remainExp becomes 0.
			if (maxXp - resultPlayer.currentExp <= remainExp)
			{
				data.isLevelUp = true;
				data.exp = maxXp - resultPlayer.currentExp;
				data.addAbility = GetPlayerAbilityByLevelup();
				remainExp -= data.exp;
				resultPlayer.AddLevel(1);
				resultPlayer.currentExp = 0;
			}
			else
			{
				data.isLevelUp = false;
				data.exp = remainExp;
				resultPlayer.currentExp += data.exp;
				remainExp = 0;
			}

			addedExp += data.exp;
			useExpData.Push(data);

			Find<EffectManager>("Info/GaugeInfo/Effect").Set(false);
			Find<EffectManager>("Info/GaugeInfo/Effect").Set(true);
			SetInfo();
		}

		/// <summary>
		/// Reloads curPlayer from CommonData by id and clears the preview; it does nothing while a
		/// reward is still pending.
		/// </summary>
		void OnSyncPlayers()
		{
			if (promoteGuideReward != null)
			{
				return;
			}

			curPlayer = CommonData.FindPlayer(curPlayer.id);
			ResetData();
			SetInfo();
		}

		IEnumerator PostSavedExpUse()
		{
			try
			{
				Loading = true;
				// Sends the player id with the total addedExp from the preview.
				using (HttpRequest req = HttpApi.PostSavedExpUse(curPlayer.id, addedExp))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					// 실패 및 에러 처리
					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					Find<EffectManager>("Info/PlayerInfo/Effect").Set(false);
					Find<EffectManager>("Info/PlayerInfo/Effect").Set(true);
				}
			}
			finally
			{
				Loading = false;
			}
		}

		IEnumerator PostPromoteGuideApplyReward()
		{
			try
			{
				Loading = true;
				using (HttpRequest req = HttpApi.PostPromoteGuideApplyReward(PromoteGuideType.STORED_EXP))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					// 실패 및 에러 처리
					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					// Increase goes back to press-and-hold input for the normal pool.
					UIEventListener.Get(Find("Info/ButtonInfo/IncreaseBtn")).onPress = OnPress_IncreaseBtn;
					UIEventListener.Get(Find("Info/ButtonInfo/IncreaseBtn")).onClick = null;
					Find<EffectManager>("Info/PlayerInfo/Effect").Set(false);
					Find<EffectManager>("Info/PlayerInfo/Effect").Set(true);

					// The reward is cleared before OnSyncPlayers so it does not return early, and
					// so ResetData switches to the team's saved exp.
					promoteGuideReward = null;
					PromoteGuideApplyRespone respone = HttpApiUtils.GetResponse<PromoteGuideApplyRespone>(req);
					curPlayer = respone.player;
					promoteGuideRewardPlayerID = curPlayer.id;
					OnSyncPlayers();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// ResultParam holds promoteGuideRewardPlayerID, which is 0 when no reward was applied.
		/// </summary>
		protected override void OnResult(PopupResults result)
		{
			state.ResultParam = promoteGuideRewardPlayerID;
			base.OnResult(result);
		}

		void OnClick_ResetBtn()
		{
			ResetData();
			SetInfo();
		}

		void OnClick_LevelUpBtn()
		{
			if (promoteGuideReward == null)
			{
				StartCoroutine(PostSavedExpUse());
			}
			else
			{
				StartCoroutine(PostPromoteGuideApplyReward());
			}
		}

		void OnClick_IncreaseBtn(GameObject sender)
		{
			SetLevel_Increase();
		}

		void OnPress_IncreaseBtn(GameObject sender, bool pressed)
		{
			checkTime = 0.0f;
			pressingObj = null;
			if (pressed && 0 < remainExp)
			{
				pressingObj = sender;
				checkTime = Time.time;
				SetLevel_Increase();
			}
		}

		void OnPress_DecreaseBtn(GameObject sender, bool pressed)
		{
			checkTime = 0.0f;
			pressingObj = null;
			if (pressed && 0 < useExpData.Count)
			{
				pressingObj = sender;
				checkTime = Time.time;
				SetLevel_Decrease();
			}
		}

		/// <summary>
		/// Waits while another scenario popup is active, then queues a message, four touches on the
		/// increase button (click-driven in reward mode), one on level-up, and two closing
		/// messages.
		/// </summary>
		IEnumerator Tutorial_UseExp()
		{
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			Tutorial_MentData ment = new Tutorial_MentData();
			ment.type = TutorialMentType.Type_A;
			ment.ment = "tutorial_locker_trigger_text05";
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			tutorial.AddMent(ment);
			for (int i = 0; i < 4; i++)
			{
				tutorial.AddTouch(Find<BoxCollider>("Info/ButtonInfo/IncreaseBtn"));
			}
			tutorial.AddTouch(Find<BoxCollider>("Info/ButtonInfo/LevelUpBtn"));// 마지막은 레벨업 버튼으로

			ment = new Tutorial_MentData();
			ment.type = TutorialMentType.Type_C;
			ment.ment = "tutorial_locker_trigger_text06";
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyTalk", loop = false });
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyIdle", loop = true });
			tutorial.AddMent(ment);

			ment = new Tutorial_MentData();
			ment.type = TutorialMentType.Type_C;
			ment.ment = "tutorial_locker_trigger_text07";
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyTalk", loop = false });
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyIdle", loop = true });
			tutorial.AddMent(ment);

			tutorial.AddEnd();
		}
	}
}
