/*
 * Shows the confirmation for transferring a material player into a target player: both cards,
 * limit pass counts before and after, the training reward, the gold cost and a reward row per
 * material skill. Open stores the three inputs and fills the fixed sections before ShowLayer, then
 * hands the skill list to the data grid, which calls OnRender_Skill once per skill. OnRender_Skill
 * and SetInfo_TransferEffect read rewards from transferInfo.skillRewardMap keyed by skill id.
 * Confirm returns OK only when the user has enough gold, and the detail button opens a separate
 * skill popup.
 */
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerTransferConfirmPopup : NGUIPopup
	{
		private PlayerTransferInfo transferInfo;
		private Player targetPlayer;
		private Player materialPlayer;

		/// <summary>
		/// rewardColor marks rows that give a reward, noneRewardColor rows that give none, and
		/// usedSkillNameColor the names of skills that give one.
		/// </summary>
		private Color32 rewardColor = new Color32(219, 179, 74, 255);
		private Color32 noneRewardColor = new Color32(235, 76, 76, 255);
		private Color32 usedSkillNameColor = new Color32(96, 255, 0, 255);

		public PopupState Open(Player targetPlayer, Player materialPlayer, PlayerTransferInfo transferInfo)
		{
			this.transferInfo = transferInfo;
			this.targetPlayer = targetPlayer;
			this.materialPlayer = materialPlayer;

			RenderPopup();

			ShowLayer();

			// Skill data is assigned last; rows are only drawn through OnRender_Skill if the
			// grid's RenderItem was set in OnFirstShow beforehand.
			SetSkillResetReward();

			return state;
		}

		protected override void OnFirstShow()
		{
			Find<DataGridPanel>("Info/SkillList/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(OnRender_Skill);
			EventDelegate.Add(Find<UIButton>("Info/SkillDetailBtn").onClick, new EventDelegate.Callback(OnClick_SkillDetailInfoBtn));
			EventDelegate.Add(Find<UIButton>("Info/Frame/ConfirmBtn").onClick, new EventDelegate.Callback(OnClick_ConfirmBtn));
		}

		private void RenderPopup()
		{
			SetTransferPlayers();
			SetTransferLimitBreakData();
			SetTransferTrainingResetReward();
			SetTransferCost();
		}

		private void SetTransferPlayers()
		{
			var cardTarget = Find<PlayerCardSlot>("Info/Target");
			cardTarget.Card.GetComponent<DataHolder>().Data = targetPlayer;

			var cardMaterial = Find<PlayerCardSlot>("Info/Material");
			cardMaterial.Card.GetComponent<DataHolder>().Data = materialPlayer;
		}

		private void SetTransferLimitBreakData()
		{
			Find<UILabel>("Info/BeforeLimitBreakValue").text = transferInfo.beforeLimitPass.ToString();
			Find<UILabel>("Info/AfterLimitBreakValue").text = transferInfo.afterLimitPass.ToString();
		}

		private void SetTransferCost()
		{
			// "N0" adds digit grouping and drops decimals, so 12500 shows as "12,500" under a
			// culture that groups with commas.
			Find<UILabel>("Info/Cost").text = transferInfo.goldCost.ToString("N0");
		}

		private void SetTransferTrainingResetReward()
		{
			// The condition line is formatted with the training step the material player has
			// reached.
			NGUIUtils.Text(Find<UILabel>("Info/TrainingStep"), Localization.Get("Inheriting_ConfirmPop_TrainingCondition"), materialPlayer.AquireTrainingStep());
			// A null reward or an amount of 0 shows the localized "none" text in noneRewardColor
			// instead of the amount.
			if (transferInfo.trainingReward != null
				&& transferInfo.trainingReward.amount > 0)
			{
				NGUIUtils.Text(Find<UILabel>("Info/TrainingReward"), Localization.Get("Inheriting_ConfirmPop_TrainingReward"), transferInfo.trainingReward.amount);
				SetTrainingRewardTextColor(true);
			}
			else
			{
				Find<UILabel>("Info/TrainingReward").text = Localization.Get("Inheriting_ConfirmPop_TrainingReward_None");
				SetTrainingRewardTextColor(false);
			}
		}

		/// <summary>
		/// The label and its arrow sprite are always colored together.
		/// </summary>
		private void SetTrainingRewardTextColor(bool isReward)
		{
			if (isReward)
			{
				Find<UILabel>("Info/TrainingReward").color = rewardColor;
				Find<UISprite>("Info/TrainingReward/Arrow").color = rewardColor;
			}
			else
			{
				Find<UILabel>("Info/TrainingReward").color = noneRewardColor;
				Find<UISprite>("Info/TrainingReward/Arrow").color = noneRewardColor;
			}
		}

		private void SetSkillResetReward()
		{
			// A null or empty skill list hides the scroll view and shows the Empty marker instead.
			if (materialPlayer.skills != null && materialPlayer.skills.Count > 0)
			{
				Find<DataHolder>("Info/SkillList/Scroll/Data").Data = materialPlayer.skills;
				Find("Info/SkillList/Scroll").SetActive(true);
				Find("Info/SkillList/Empty").SetActive(false);
			}
			else
			{
				Find("Info/SkillList/Scroll").SetActive(false);
				Find("Info/SkillList/Empty").SetActive(true);
			}
		}

		private void OnRender_Skill(GameObject go, object value)
		{
			var skill = (PlayerSkill)value;
			// A missing map is replaced by an empty one on the shared transferInfo, so ContainsKey
			// works and every skill renders as having no reward.
			if (transferInfo.skillRewardMap == null)
			{
				transferInfo.skillRewardMap = new Dictionary<long, Item>();
			}

			// Rewards are looked up by the skill's id, while its display name comes from its code.
			if (transferInfo.skillRewardMap.ContainsKey(skill.id))
			{
				var reward = CommonData.gameData.GetItemData(transferInfo.skillRewardMap[skill.id].id);

				UIUtils.Find<UILabel>(go, "SkillName").text = CommonData.gameData.GetPlayerSkillProperty(skill.code).name_jp;
				// The reward text is the item's name directly followed by the localized count
				// string filled with the reward amount.
				NGUIUtils.Text(UIUtils.Find<UILabel>(go, "Reward"), "{0}{1}",
					reward.Name,
					string.Format(Localization.Get("Inheriting_SkillBlockNum"), transferInfo.skillRewardMap[skill.id].amount));

				SetSkillTextColor(go, true);
			}
			else
			{
				UIUtils.Find<UILabel>(go, "SkillName").text = CommonData.gameData.GetPlayerSkillProperty(skill.code).name_jp;
				UIUtils.Find<UILabel>(go, "Reward").text = Localization.Get("Inheriting_ConfirmPop_SkillReward_None");

				SetSkillTextColor(go, false);
			}

			// The level label is filled in both branches.
			NGUIUtils.Text(UIUtils.Find<UILabel>(go, "Level"), "Lv.{0}", skill.level);
		}

		private void SetSkillTextColor(GameObject go, bool isReward)
		{
			if (isReward)
			{
				UIUtils.Find<UILabel>(go, "SkillName").color = usedSkillNameColor;
				UIUtils.Find<UILabel>(go, "Reward").color = rewardColor;
				UIUtils.Find<UISprite>(go, "Reward/Arrow").color = rewardColor;
			}
			else
			{
				UIUtils.Find<UILabel>(go, "SkillName").color = Color.white;
				UIUtils.Find<UILabel>(go, "Reward").color = noneRewardColor;
				UIUtils.Find<UISprite>(go, "Reward/Arrow").color = noneRewardColor;
			}
		}


		private void OnClick_SkillDetailInfoBtn()
		{
			UIManager.Instance.Popup<PlayerTransferSkillDetailPopup>().Open(materialPlayer);
		}

		private void OnClick_ConfirmBtn()
		{
			// With 1000 gold a cost of 1000 passes and 1001 fails; on failure the shortage popup
			// opens and this popup stays open without a result.
			if (transferInfo.goldCost > CommonData.user.gold)
			{
				NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Gold);
				return;
			}

			OnResult(PopupResults.OK);
		}
	}
}
