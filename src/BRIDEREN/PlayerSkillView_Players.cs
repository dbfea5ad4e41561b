/*
 * Lists the user's players above normal grade with their skills, so that one can be picked and
 * opened in the skill detail view; it also offers filter, sort, back and block-mixer navigation.
 * SetInfo builds the list from CommonData.players, applies either the default order or the chosen
 * filter and sort, and binds it to the scroll panel. Tapping a card or a skill icon inside it sets
 * selectedPlayer, which enables SelectedBtn and refreshes the highlight. During the promote
 * tutorial the reward player is put first and preselected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Valvador;

namespace BRIDEREN {
	public class PlayerSkillView_Players : Valvador.UILayer {
		[SerializeField]
		private PlayerSkillView skillView;
		
		private PlayerFilterType filterType;
		private PlayerFilter filter;
		private PlayerSortOption sortOption;
		
		/// <summary>
		/// One-shot flag: SetInfo consumes it by scrolling to the first item and resetting it to
		/// false.
		/// </summary>
		public bool ResetScorllPosition { get; set; }
		
		/// <summary>
		/// Null disables SelectedBtn; cleared on Show and whenever the filter or sort changes.
		/// </summary>
		private Player selectedPlayer;
		
		/// <summary>
		/// Applied to every card as it is created in OnCreate_Player, together with
		/// longPressAction.
		/// </summary>
		[SerializeField]
		private bool playingTagVisible;
		[SerializeField]
		private PlayerRenderer.LongPressActions longPressAction;
		
		public override UILayerTypes LayerType {
			get { return UILayerTypes.Default; }
		}
		
		/// <summary>
		/// Clears the selection before SetInfo so that only the tutorial preselects a player.
		/// </summary>
		public void Show() {
			this.selectedPlayer = null;
			
			ShowLayer();
			SetInfo();
			if (skillView.promoteGuideReward != null) {
				StartCoroutine(Tutorial_Skill_SelectPlayer());
			}
		}
		
		protected override void OnFirstShow () {
			this.Find<Valvador.DataScrollPanel>("List/Scroll/Data").OnCreateItem = OnCreate_Player;
			this.Find<Valvador.DataScrollPanel>("List/Scroll/Data").RenderItem = OnRender_Player;
			this.Find<Valvador.DataScrollPanel>("List/Scroll/Data").AddChildEventListener(new Valvador.DataEvents {
				OnClick 		= OnClick_Player,
				OnLongPress		= OnLongPress_Player,
			});
			EventDelegate.Add(this.Find<UIButton>("List/Title/Filter").onClick, OnClick_Filter);
			EventDelegate.Add(this.Find<UIButton>("List/Title/Sort").onClick, OnClick_Sort);
			EventDelegate.Add(this.Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
			EventDelegate.Add(this.Find<UIButton>("Button/SelectedBtn").onClick, OnClick_SelectedBtn);
			EventDelegate.Add(this.Find<UIButton>("Button/BlockMixerBtn").onClick, OnClick_BlockMixerBtn);
		}
		
		/// <summary>
		/// Rebuilds the list from scratch each call, so filter and sort always apply to the full
		/// set.
		/// </summary>
		private void SetInfo()
		{
			// 03.31 연습생 스킬은 스킬인벤에 표시되지 않는다.
			var players = new List<Player>( CommonData.players.FindAll(p => p.PlayerOrigin.grade > PlayerGrade.NORMAL) );
			
			if (players != null) {
				// A null or default filter or sort counts as empty. For example, with a filter set
				// and a default sort, the list is filtered and keeps CommonData's order without
				// sorting.
				var isFilterEmpty = (this.filter == null || this.filter.IsDefault);
				var isSortEmpty = (this.sortOption == null || this.sortOption.IsDefault);
				if (isFilterEmpty && isSortEmpty) {
					players.Sort(new ComparePlayer_Default());
				} else {
					if (!isFilterEmpty) {
						players = players.FindAll(this.filter.MatchesPlayer);
					}
					if (!isSortEmpty) {
						players.Sort(this.sortOption);
					}
				}
				
				//	Tutorial 12-10 선수스킬장착
				if (skillView.promoteGuideReward != null) {
					// Inserted after sorting, so the reward player is always first and is
					// preselected for the tutorial.
					players.Insert(0, skillView.promoteGuideReward.player[0]);
					this.selectedPlayer = skillView.promoteGuideReward.player[0];
				}
			}
			
			// The count is taken after filtering and the tutorial insert; "N0" adds group
			// separators, so 1234 shows as 1,234.
			this.Find<UILabel>("List/Title/State/Count").text = players.Count.ToString("N0");
			
			this.Find<Valvador.DataHolder>("List/Scroll/Data").Data = players;
			if (this.ResetScorllPosition) {
				this.ResetScorllPosition = false;
				this.Find<Valvador.DataScrollPanel>("List/Scroll/Data").EnsureItemVisible(0);
			}
			
			SetState_SelectedBtn();
		}
		
		private void SetState_SelectedBtn() {
			this.Find<UIButton>("Button/SelectedBtn").isEnabled = ((this.selectedPlayer != null) ? true : false);
		}
		
		private int Compare_Players(Player x, Player y) {
			var result = y.IsPlaying.CompareTo(x.IsPlaying);
			if (result == 0) {
				if (x.IsPlaying && y.IsPlaying) {
					result = y.IsBatter.CompareTo(x.IsBatter);
					if (result == 0) {
						result = y.PlayerOrigin.mainPosition.CompareTo(x.PlayerOrigin.mainPosition);
					}
				} else {
					result = y.PlayerOrigin.grade.CompareTo(x.PlayerOrigin.grade);
				}
			}
			return result;
		}
		
		private void OnSyncPlayers() {
			SetInfo();
		}
		
		/// <summary>
		/// Runs once per created item: skill icon clicks go to OnClick_Skill, presses go to the
		/// shared skill info handler, and card display options come from the serialized fields.
		/// </summary>
		private void OnCreate_Player(GameObject go) {
			go.Find<Valvador.DataGridPanel>("SkillInfo/List/Data").AddChildEventListener(new Valvador.DataEvents {
				OnClick = OnClick_Skill,
				OnPress = NPBUIManager.Instance.OnPress_SkillInfo
			});
			
			var playerSlot = go.Find<PlayerCardSlot>("Slot");
			var render = playerSlot.Card;
			render.PlayerStatusVisible = this.playingTagVisible;
			render.LongPressAction = this.longPressAction;
		}
		
		/// <summary>
		/// Runs for each bound player. The empty marker shows when the player has no skill data,
		/// and the highlight follows an id match rather than a reference match.
		/// </summary>
		private void OnRender_Player(GameObject go, object value) {
			var player = (Player)value;
			go.Find<Valvador.DataHolder>("Slot").Data = player;
			var skillDatas = player.GetPlayerSkillDatas();
			go.Find("SkillInfo/Empty").SetActive((skillDatas.Count == 0));
			go.Find<Valvador.DataHolder>("SkillInfo/List/Data").Data = skillDatas;
			go.Find("Selected").SetActive((this.selectedPlayer != null && this.selectedPlayer.id == player.id));
		}
		
		/// <summary>
		/// Only toggles the highlight. Callers redraw with it only after a selection exists.
		/// </summary>
		private void OnRedraw_Player(GameObject go, object value) {
			var player = (Player)value;
			go.Find("Selected").SetActive((this.selectedPlayer.id == player.id));
		}
		
		public void OnClick_BackBtn() {
			Valvador.UIManager.Instance.View<PlayerManagementView>().Show();
		}
		
		private void OnClick_SelectedBtn() {
			this.skillView.GotoDetailView(this.selectedPlayer);
		}
		
		private void OnClick_BlockMixerBtn() {
			this.skillView.GotoBlockMixerView();
		}
		
		/// <summary>
		/// A tap replaces the selection without reloading the list; only the highlight is redrawn.
		/// </summary>
		private void OnClick_Player(Valvador.DataEventSource source) {
			SoundManager.Instance.PlaySoundByKey("COMMON_RADIO_BTN");
			var holder = source as Valvador.DataHolder;
			this.selectedPlayer = holder.Data as Player;
			SetState_SelectedBtn();
			this.Find<Valvador.DataScrollPanel>("List/Scroll/Data").Redraw(OnRedraw_Player);
		}
		
		/// <summary>
		/// Walks up the parents for a holder whose data is a Player, since the icon's own holder
		/// holds skill data. If none is found, the earlier selection stays.
		/// </summary>
		private void OnClick_Skill(Valvador.DataEventSource source) {
			var holders = source.GetComponentsInParent<Valvador.DataHolder>();
			foreach (var holder in holders) {
				if (holder.Data is Player) {
					this.selectedPlayer = holder.Data as Player;
					break;
				}
			}
			
			if (this.selectedPlayer != null) {
				SoundManager.Instance.PlaySoundByKey("COMMON_RADIO_BTN");
				SetState_SelectedBtn();
				this.Find<Valvador.DataScrollPanel>("List/Scroll/Data").Redraw(OnRedraw_Player);
			}
		}
		
		/// <summary>
		/// A long press opens the large card popup for that player without changing the selection.
		/// </summary>
		private void OnLongPress_Player(Valvador.DataEventSource source) {
			var holder = source as Valvador.DataHolder;
			var player = holder.Data as Player;
			Valvador.UIManager.Instance.Popup<PlayerBigCardPopup>().Open(player);
		}
		
		private void OnClick_Filter() {
			// Passes the current filter, or a fresh one for filterType, together with a default
			// built from filterType.
			var popup = Valvador.UIManager.Instance.Popup<PlayerFilterPopup>().Open(this.filter ?? new PlayerFilter(this.filterType), PlayerFilter.Create(this.filterType), true);
			popup.OnOK = p => {
				// The selection is cleared because the selected player may no longer be in the new
				// list.
				this.filter = popup.ResultParam;
				this.selectedPlayer = null;
				this.SetInfo();
			};
		}
		
		private void OnClick_Sort() {
			var popup = Valvador.UIManager.Instance.Popup<PlayerSortPopup>().Open(this.sortOption);
			popup.OnOK = p => {
				this.sortOption = popup.ResultParam;
				this.selectedPlayer = null;
				this.SetInfo();
			};
		}
		
		private IEnumerator Tutorial_Skill_SelectPlayer() {
			// Waits for any active scenario popup to close before starting.
			while (Tutorial_ScenarioPopup.IsActive) {
				yield return null;
			}
			
			//	Tutorial 동작버그. 살짝 딜레이.
			yield return new WaitForSeconds(0.1f);
			
			var tutorial = Valvador.UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();
			
			var data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text01";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text02";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_player_skill_trigger_text03";
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			data.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(data);
			
			// Only SelectedBtn is guided, because SetInfo has already preselected the reward
			// player.
			tutorial.AddTouch(this.Find<UnityEngine.BoxCollider>("Button/SelectedBtn"));
			
			tutorial.AddEnd();
		}
	}
}
