/*
 * Shows one player's skill slots and lets the user pick an unlocked slot, then equip or re-equip a
 * skill through server calls, or open the upgrade view. Show clears the selection, starts fetching
 * the re-equip cost and fills the grid through SetInfo. Slot clicks set selectedSkill, and
 * SetState_Buttons derives which buttons are enabled from it. A successful equip stores the
 * returned skill in updateSkill, and the next grid redraw plays the equip effect on the matching
 * row and then clears it. While skillView.promoteGuideReward is set, a tutorial path skips the
 * server, inserts the reward skill locally and chains scenario popups.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN {
	public class PlayerSkillView_Detail : Valvador.UILayer {
		[SerializeField]
		private PlayerSkillView skillView;
		
		private Player player;
		private Player beforePlayer = null;
		/// <summary>
		/// Set only by OnClick_Skill, so it always refers to an unlocked slot; null after Show,
		/// OnSyncPlayers and the tutorial equip, which disables both the Equip and Upgrade buttons.
		/// </summary>
		private PlayerSkillData selectedSkill = null;
		//	강화된 스킬.
		private PlayerSkill updateSkill;
		
		private UnityEngine.GameObject spSlot;
		private UnityEngine.GameObject emptySlot;
		//	스킬 재장착 비용
		private Item reEquipCost;
		
		public override Valvador.UILayerTypes LayerType {
			get { return Valvador.UILayerTypes.Default; }
		}
		
		/// <summary>
		/// The cost fetch runs as a coroutine, so reEquipCost can still be null when the user first
		/// presses re-equip; PlayerSkill_ReEquip then returns doing nothing.
		/// </summary>
		public void Show(Player player) {
			this.player = player;
			this.beforePlayer = null;
			
			this.selectedSkill = null;
			this.updateSkill = null;
			ShowLayer();
			StartCoroutine(GetPlayerSkillReEquipCost());
			
			SetInfo();
			
			//	Tutorial 12-10 선수스킬장착
			if (skillView.promoteGuideReward != null) {
				StartCoroutine(Tutorial_Equip());
			}
		}
		
		/// <summary>
		/// Runs once per layer, so listeners are added only once even though Show is called many
		/// times.
		/// </summary>
		protected override void OnFirstShow () {
			this.Find<Valvador.DataGridPanel>("List/Scroll/Data").AddChildEventListener(new Valvador.DataEvents {
				OnClick = OnClick_Skill
			});
			EventDelegate.Add(this.Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
			EventDelegate.Add(this.Find<UIButton>("Button/EquipBtn").onClick, OnClick_EquipBtn);
			EventDelegate.Add(this.Find<UIButton>("Button/UpgradeBtn").onClick, OnClick_UpgradeBtn);
		}
		
		/// <summary>
		/// Rebinds the player and its slot list and redraws with OnRedraw_Skill, which is where a
		/// pending updateSkill gets its effect.
		/// </summary>
		private void SetInfo() {
			this.Find<Valvador.DataHolder>("PlayerDetail").Data = player;
			this.Find<Valvador.DataHolder>("List/Scroll/Data").Data = player.GetPlayerSkillDatas();
			this.Find<Valvador.DataGridPanel>("List/Scroll/Data").Redraw(OnRedraw_Skill);
			
			SetState_Buttons();
		}
		
		/// <summary>
		/// Three cases: a slot holding a skill enables Equip with the re-equip label and enables
		/// Upgrade; an empty slot enables Equip only if unlocked; no selection disables both.
		/// </summary>
		private void SetState_Buttons() {
			var isEquip = false;
			var equipLabel = string.Empty;
			if (this.selectedSkill != null) {
				if (this.selectedSkill.skill != null) {
					isEquip = true;
					equipLabel = Localization.Get("player_skillequip_botton03");
				} else {
					isEquip = this.selectedSkill.bUnlock;
					equipLabel = Localization.Get("player_skillequip_botton02");
				}
			} else {
				equipLabel = Localization.Get("player_skillequip_botton02");
			}
			this.Find<UIButton>("Button/EquipBtn").isEnabled = isEquip;
			this.Find<UILabel>("Button/EquipBtn/Label").text = equipLabel;
			this.Find<UIButton>("Button/UpgradeBtn").isEnabled = (this.selectedSkill != null && this.selectedSkill.skill != null);
		}
		
		/// <summary>
		/// In the tutorial the reward skill goes to index 0 of player.skills, and the list is
		/// created if null. updateSkill is set so that SetInfo's redraw plays the effect and starts
		/// Tutorial_Upgrade.
		/// </summary>
		private void PlayerSkill_Equip() {
			if (skillView.promoteGuideReward == null) {
				StartCoroutine(PostPlayerSkillEquip());
			}
			//	Tutorial 12-10 선수스킬장착
			else {
				this.selectedSkill = null;
				this.updateSkill = skillView.promoteGuideReward.playerSkill;
				if (player.skills == null) {
					player.skills = new System.Collections.Generic.List<PlayerSkill>();
				}
				player.skills.Insert(0, updateSkill);
				
				SetInfo();
			}
		}
		
		/// <summary>
		/// Checks the user's balance against reEquipCost and either asks for confirmation or shows
		/// the shortage popup; the server call happens only after OK.
		/// </summary>
		private void PlayerSkill_ReEquip() {
			var hasCost = false;
			ShortageGoodsType? shortage = null;
			CostCurrencyType costType = CostCurrencyType.Diamond;
			
			if (this.reEquipCost == null) {
				return;
			}
			
			// The case for 10001 compares against gold and the case for 10002 against diamond. For
			// example, an amount of 500 with 800 gold opens the confirm popup, and 300 gold opens
			// the Gold shortage popup.
			if (this.reEquipCost.type == ItemType.CURRENCY) {
				switch (this.reEquipCost.id) {
					case 10001:
						hasCost = (CommonData.user.gold >= this.reEquipCost.amount);
						shortage = ShortageGoodsType.Gold;
						costType = CostCurrencyType.Gold;
						break;
					case 10002:
						hasCost = (CommonData.user.diamond >= this.reEquipCost.amount);
						shortage = ShortageGoodsType.Dia;
						costType = CostCurrencyType.Diamond;
						break;
					default:	break;
				}
			}
			
			if (hasCost) {
				var param = new CostCurrencyInfo {
					title	= "player_skillequip_popup_title02",
					desc	= "playerSkillReEquipPop_Desc",
					okBtn	= "player_skillequip_popup_title02",
				};
				param.datas.Add(new CostCurrencyData {
					type	= costType,
					amount	= this.reEquipCost.amount,
				});
				var popup =  Valvador.UIManager.Instance.Popup<CommonCostConfirmPopup>().Open(param);
				// The equip request is sent only when the user confirms the cost; cancelling
				// leaves everything unchanged.
				popup.OnOK = p => {
					StartCoroutine(PostPlayerSkillEquip());
				};
			} else {
				Valvador.NPBUIManager.Instance.ShowFewerGoodsPopup(shortage.Value);
			}
		}
		
		/// <summary>
		/// Skipped during the tutorial so that the locally inserted reward skill and the tutorial's
		/// state are not replaced by re-reading the player.
		/// </summary>
		private void OnSyncPlayers() {
			//	Tutorial 12-10 선수스킬장착
			if (skillView.promoteGuideReward != null) {
				return;
			}
			
			this.selectedSkill = null;
			// Re-reads the player by id from CommonData so that the grid shows the synced skill
			// list.
			this.player = CommonData.FindPlayer(this.player.id);
			SetInfo();
		}
		
		
		/// <summary>
		/// Polls every frame until the request reaches a final state. On a failed result it exits
		/// without changing updateSkill or the selection. Loading is cleared in finally, so the
		/// indicator also ends on early exit.
		/// </summary>
		private System.Collections.IEnumerator PostPlayerSkillEquip() {
			try {
				Loading = true;
				// The plain equip path reaches this only for an empty slot, so it sends 0; the
				// re-equip path sends the slot's current skill id.
				var skillId = (this.selectedSkill.skill != null) ? this.selectedSkill.skill.id : 0;
				using (var req = HttpApi.PostPlayerSkillEquip(player.id, skillId, this.selectedSkill.slotNum)) {
					while (!req.State.IsFinal()) {
						yield return null;
					}
					
					if (!req.ResultState.IsOK()) {
						yield break;
					}
					
					this.updateSkill = HttpApiUtils.GetResponse<PlayerSkill>(req);
					// Redraws only the grid rows, so the returned skill's id is matched in
					// OnRedraw_Skill to show the effect.
					this.Find<Valvador.DataGridPanel>("List/Scroll/Data").Redraw(OnRedraw_Skill);
				}
			} finally {
				Loading = false;
			}
		}
		
		//	스킬 재장착 비용 조회
		private System.Collections.IEnumerator GetPlayerSkillReEquipCost() {
			try {
				Loading = true;
				using (var req = HttpApi.GetPlayerSkillReEquipCost()) {
					while (!req.State.IsFinal()) {
						yield return null;
					}
					
					if (!req.ResultState.IsOK()) {
						yield break;
					}
					
					// On failure the previous value stays: null on the first show, otherwise the
					// earlier fetch, because Show does not reset it.
					this.reEquipCost = HttpApiUtils.GetResponse<Item>(req);
				}
			} finally {
				Loading = false;
			}
		}
		
		/// <summary>
		/// Marks the selected row by Equals. The first row whose skill id matches updateSkill gets
		/// the effect and sound, and updateSkill is cleared so the effect plays once.
		/// </summary>
		private void OnRedraw_Skill(GameObject go, object value) {
			var skillData = (PlayerSkillData)value;
			var render = go.GetComponent<PlayerSkillDataRenderer>();
			render.Selected = (this.selectedSkill != null && this.selectedSkill.Equals(skillData)) ? true : false;
			if (this.updateSkill != null && skillData.skill != null && skillData.skill.id == this.updateSkill.id) {
				render.EquipEffect = true;
				Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INVEN_PLAYER_SKILL_EQUIP");
				this.updateSkill = null;
				
				//	Tutorial 12-10 선수스킬장착
				if (skillView.promoteGuideReward != null) {
					// In the tutorial, the equip effect is the trigger that moves on to the
					// upgrade step.
					StartCoroutine(Tutorial_Upgrade());
				}
			}
		}
		
		public void OnClick_BackBtn() {
			this.skillView.GotoPlayersView();
		}
		
		/// <summary>
		/// The button is disabled while nothing is selected, so selectedSkill is non-null here.
		/// </summary>
		private void OnClick_EquipBtn() {
			if (this.selectedSkill.skill == null) {
				//	뽑기권 또는 장착중 스킬 존재시 스킬 장착.
				PlayerSkill_Equip();
			} else {
				//	장착중 스킬 재장착.
				PlayerSkill_ReEquip();
			}
		}
		
		/// <summary>
		/// Enabled only when the selected slot holds a skill, so a real skill is passed on.
		/// </summary>
		private void OnClick_UpgradeBtn() {
			this.skillView.GotoBlockEditView(this.player, this.selectedSkill.skill);
		}
		
		/// <summary>
		/// The click sound plays even for locked slots, but those slots do not change the selection
		/// or the buttons.
		/// </summary>
		private void OnClick_Skill(Valvador.DataEventSource source) {
			Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("COMMON_RADIO_BTN");
			
			var holder = source as Valvador.DataHolder;
			var skillData = holder.Data as PlayerSkillData;
			if (!skillData.bUnlock) {
				return;
			}
			
			this.selectedSkill = skillData;
			this.Find<Valvador.DataGridPanel>("List/Scroll/Data").Redraw(OnRedraw_Skill);
			SetState_Buttons();
		}
		
		//	Tutorial 12-10 선수스킬장착
		private IEnumerator Tutorial_Equip() {
			// Waits until no other scenario popup is active before opening this one.
			while (Tutorial_ScenarioPopup.IsActive) {
				yield return null;
			}
			
			var tutorial = Valvador.UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();
			
			var data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text04";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text05";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text06";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			// The touch guide goes first to the first grid row and then to the Equip button.
			tutorial.AddTouch(this.Find<Valvador.DataGridPanel>("List/Scroll/Data").GetChild(0).GetComponent<UnityEngine.BoxCollider>());
			tutorial.AddTouch(this.Find<UnityEngine.BoxCollider>("Button/EquipBtn"));
			
			tutorial.AddEnd();
		}
		
		//	Tutorial 12-10 선수스킬장착
		private IEnumerator Tutorial_Upgrade() {
			// Same wait as Tutorial_Equip; starts from OnRedraw_Skill after the tutorial equip
			// effect.
			while (Tutorial_ScenarioPopup.IsActive) {
				yield return null;
			}
			
			var tutorial = Valvador.UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();
			
			var data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text07";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text08";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text09";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text10";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			// The touch guide goes first to the first grid row and then to the Upgrade button,
			// which SetState_Buttons enables only for a slot holding a skill.
			tutorial.AddTouch(this.Find<Valvador.DataGridPanel>("List/Scroll/Data").GetChild(0).GetComponent<UnityEngine.BoxCollider>());
			tutorial.AddTouch(this.Find<UnityEngine.BoxCollider>("Button/UpgradeBtn"));
			
			tutorial.AddEnd();
		}
	}
}
