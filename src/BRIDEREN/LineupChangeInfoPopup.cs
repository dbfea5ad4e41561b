/*
 * Shows how a lineup changes between a before state and an after state: the team power difference,
 * which lineup skills become active or are released, and, in the All mode, which lineup slots get
 * a different player. Each Open overload copies its inputs into fields, shows the popup and then
 * calls SetInfo. SetInfo turns on the All or Skill panel and hands lists to grids, which draw rows
 * through the callbacks registered in OnFirstShow. In All mode a coroutine flips curRollingType
 * every rollingDelay seconds and redraws the player rows, so each row switches between showing PP
 * and showing level.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class LineupChangeInfoPopup : NGUIPopup
	{
		private LineupBuilder beforeBuilder;
		private LineupBuilder afterBuilder;
		private List<LineupSkill> beforeLineupSkills;
		private List<LineupSkill> afterLineupSkills;
		/// <summary>
		/// Holds one entry per lineup slot whose player id differs between the two builders. It is
		/// rebuilt from scratch by each SetChangePlayerInfo call.
		/// </summary>
		private List<ChangePlayerData> changePlayerInfos = new List<ChangePlayerData>();
		
		private LineupChangeInfoType type;
		private TabButtonController tabControl;
		
		private Tab currentTab;
		
		/// <summary>
		/// Controls whether player rows show PP or level. OnShow resets it to PP, and
		/// Rolling_PPLevel toggles it.
		/// </summary>
		private RollingType curRollingType;
		
		private LineupType lineupType;

		/// <summary>
		/// currentTp and changedTp hold the team power before and after the change. SetTP compares
		/// them to choose the colour and the arrow.
		/// </summary>
		private int currentTp;
		private int changedTp;
		
		/// <summary>
		/// This is the number of seconds between PP/level toggles. Because the field is serialized,
		/// a value set in the inspector replaces the default of 2.
		/// </summary>
		[SerializeField] private float rollingDelay = 2.0f;


		/// <summary>
		/// The caller picks the display mode here. The skill lists, team powers and lineup type all
		/// come from the two builders.
		/// </summary>
		public PopupState Open(LineupBuilder beforeBuilder, LineupBuilder afterBuilder, LineupChangeInfoType type)
		{
			var soundManager = SoundManager.Instance;
			soundManager.PlaySoundByKey("SHOW_LINEUP");
			
			this.beforeBuilder = beforeBuilder;
			
			this.afterBuilder = afterBuilder;

			this.type = type;

			this.beforeLineupSkills = beforeBuilder.allLineupSkills;
			this.afterLineupSkills = afterBuilder.allLineupSkills;
			
			this.lineupType = afterBuilder.lineupType;

			this.currentTp = beforeBuilder.TeamPower;
			this.changedTp = afterBuilder.TeamPower;
			
			ShowPopup();
			
			SetInfo();
			
			return state;
		}
		
		/// <summary>
		/// In this overload the before side is only a skill list and a team power number. The mode
		/// is forced to Skill, and beforeBuilder is never assigned. This works because only the All
		/// path reads beforeBuilder, through the player comparison and player rows.
		/// </summary>
		public PopupState Open(List<LineupSkill> beforeLineupSkills, int beforeTeamPower, 
							   LineupBuilder afterBuilder, LineupType lineupType)
		{
			var soundManager = SoundManager.Instance;
			soundManager.PlaySoundByKey("SHOW_LINEUP");
			
			this.beforeLineupSkills = beforeLineupSkills;

			this.afterBuilder = afterBuilder;

			this.lineupType = lineupType;
			
			type = LineupChangeInfoType.Skill;

			this.afterLineupSkills = afterBuilder.allLineupSkills;

			this.currentTp = beforeTeamPower;
			this.changedTp = afterBuilder.TeamPower;
			
			ShowPopup();
			
			SetInfo();
			
			return state;
		}

		/// <summary>
		/// The same apply and release renderers serve the grids in both the All panel and the Skill
		/// panel.
		/// </summary>
		protected override void OnFirstShow()
		{
			tabControl = Find<TabButtonController>("Info/All/TabBtn");
			
			Find<DataGridPanel>("Info/All/SkillInfo/Apply/Scroll/Data").RenderItem = OnRender_ApplySkill;
			Find<DataGridPanel>("Info/All/SkillInfo/Release/Scroll/Data").RenderItem = OnRender_ReleaseSkill;
			
			Find<DataGridPanel>("Info/Skill/SkillInfo/Apply/Scroll/Data").RenderItem = OnRender_ApplySkill;
			Find<DataGridPanel>("Info/Skill/SkillInfo/Release/Scroll/Data").RenderItem = OnRender_ReleaseSkill;

			Find<DataGridPanel>("Info/All/PlayerInfo/List/Scroll/Data").RenderItem = OnRender_Player;
		}

		/// <summary>
		/// Each time the popup is shown, it returns to the Player tab and starts the rolling
		/// display on PP.
		/// </summary>
		protected override void OnShow()
		{
			currentTab = Tab.Player;

			curRollingType = RollingType.PP;

			tabControl.SelectIndex = (int) currentTab;
		}
		
		private void SetInfo()
		{
			Find("Info/All").SetActive(type == LineupChangeInfoType.All);
			Find("Info/Skill").SetActive(type == LineupChangeInfoType.Skill);
			
			this.Find<UILabel>("Info/LineupType").text = I18nUtils.ToLocalizedString(lineupType);
			
			// Any mode other than All falls through to the skill-only panel. SetTP runs in both
			// modes.
			switch (type)
			{
				case LineupChangeInfoType.All:
					SetInfo_All();
					break;
				default:
					SetInfo_Skill();
					break;
			}
			
			SetTP();
		}
		
		private void SetInfo_All()
		{
			SetSkillData(Find("Info/All/SkillInfo"));
			SetChangePlayerInfo();

			StartCoroutine(nameof(Rolling_PPLevel));
		}

		private void SetInfo_Skill()
		{
			SetSkillData(Find("Info/Skill/SkillInfo"));
		}
		
		/// <summary>
		/// For example, with currentTp 12000 and changedTp 12500 the difference is 500, so the
		/// arrow and the result label turn green. A drop turns them red, and equal values give a
		/// yellow arrow with a white label. The "N0" format adds group separators for the current
		/// culture.
		/// </summary>
		private void SetTP()
		{
			var diffValue = changedTp - currentTp;
			
			this.Find<UILabel>("Info/TP/CurTP").text = $"TP {currentTp.ToString("N0")}";
			this.Find<UILabel>("Info/TP/ResultTP").text = $"TP {changedTp.ToString("N0")}";
			
			Color32 tpColor = Color.white;
			string arrowSprite = "change_arrow_yellow";
			if (diffValue > 0)
			{
				tpColor = new Color32(96, 255, 0, 255);
				arrowSprite = "change_arrow_green";
			}
			else if (diffValue < 0)
			{
				tpColor = new Color32(255, 64, 64, 255);
				arrowSprite = "change_arrow_red";
			}
			
			this.Find<UISprite>("Info/TP/Arrow").spriteName = arrowSprite;
			this.Find<UILabel>("Info/TP/ResultTP").color = tpColor;

			// The penalty notice appears only when the after lineup is a ranking lineup that fails
			// the competition lineup condition.
			Find("Info/PPpanelty").SetActive(afterBuilder.lineupType == LineupType.COMPETITION_RANKING
													&& !afterBuilder.IsMatch_CompetitionLineupCondition());
		}

		/// <summary>
		/// The loop walks the before skills and finds the after skill with the same code. If that
		/// skill is active after the change, it joins the apply list, and isSameSkill records
		/// whether it was also active before, so false means newly active. If it was active before
		/// but is inactive after, it joins the release list. Skills that appear only in the after
		/// list are never visited. isSameSkill is written onto the after list's own objects.
		/// </summary>
		private void SetSkillData(GameObject parent)
		{
			var applySkills = new List<LineupSkill>();
			var releaseSkills = new List<LineupSkill>();
			
			var isChangeLineupSkill = false;
			
			foreach (var skill in beforeLineupSkills)
			{
				var applySkill = afterLineupSkills.Find(p => p.skillCode == skill.skillCode && p.apply);
				if (applySkill != null)
				{
					applySkill.isSameSkill = skill.apply;
					
					applySkills.Add(applySkill);

					if (isChangeLineupSkill == false && applySkill.isSameSkill == false)
					{
						isChangeLineupSkill = true;
					}
				}

				var releaseSkill = afterLineupSkills.Find(p => p.skillCode == skill.skillCode && skill.apply && p.apply == false);
				if (releaseSkill != null)
				{
					releaseSkills.Add(releaseSkill);
				}
			}
			
			// A bool's CompareTo orders false before true, so newly active skills come first in
			// the list.
			applySkills.Sort((x, y) => x.isSameSkill.CompareTo(y.isSameSkill));
			
			parent.Find<DataHolder>("Apply/Scroll/Data").Data = applySkills;
			parent.Find<DataHolder>("Release/Scroll/Data").Data = releaseSkills;
			
			// The change notice appears if at least one skill became active or at least one skill
			// was released.
			Find("Info/ChangeLineupSkillText").SetActive(isChangeLineupSkill || releaseSkills.Count > 0);
		}

		/// <summary>
		/// The loop visits every LineupPosition value. BP, SP and RP each stand for a range of
		/// numbered slots, which are walked by LineupOrder. Every other position is compared as a
		/// single slot. In every case a slot counts as changed when the two player ids differ.
		/// </summary>
		private void SetChangePlayerInfo()
		{
			changePlayerInfos = new List<ChangePlayerData>();

			foreach (LineupPosition position in System.Enum.GetValues(typeof(LineupPosition)))
			{
				switch (position)
				{
					case LineupPosition.BP:
					{
						//BP1~
						for (var order = LineupOrder.BENCH_1; (int)order < 13; order++)
						{
							var beforePlayer = beforeBuilder.GetLineupPlayer(order);
							var afterPlayer = afterBuilder.GetLineupPlayer(order);

							if (beforePlayer.playerId != afterPlayer.playerId)
							{
								var info = new ChangePlayerData
								{
									lineupOrder = order,
									beforePlayer = beforePlayer,
									afterPlayer = afterPlayer
								};
							
								changePlayerInfos.Add(info);
							}
						}
					}
						break;
					case LineupPosition.SP:
					{
						//SP1~
						for (var order = LineupOrder.START_1; (int)order < 19; order++)
						{
							var beforePlayer = beforeBuilder.GetLineupPlayer(order);
							var afterPlayer = afterBuilder.GetLineupPlayer(order);

							if (beforePlayer.playerId != afterPlayer.playerId)
							{
								var info = new ChangePlayerData
								{
									lineupOrder = order,
									beforePlayer = beforePlayer,
									afterPlayer = afterPlayer
								};
							
								changePlayerInfos.Add(info);
							}
						}
					}
						break;
					case LineupPosition.RP:
					{
						//RP1~
						for (var order = LineupOrder.RELIEF_1; (int)order < 24; order++)
						{
							var beforePlayer = beforeBuilder.GetLineupPlayer(order);
							var afterPlayer = afterBuilder.GetLineupPlayer(order);

							if (beforePlayer.playerId != afterPlayer.playerId)
							{
								var info = new ChangePlayerData
								{
									lineupOrder = order,
									beforePlayer = beforePlayer,
									afterPlayer = afterPlayer
								};
							
								changePlayerInfos.Add(info);
							}
						}
					}
						break;
					
					default:
					{
						// For single-slot positions, the entry's lineupOrder is taken from the
						// before player.
						var beforePlayer = beforeBuilder.GetLineupPlayer(position);
						var afterPlayer = afterBuilder.GetLineupPlayer(position);

						if (beforePlayer.playerId != afterPlayer.playerId)
						{
							var info = new ChangePlayerData
							{
								lineupOrder = beforePlayer.lineupOrder,
								beforePlayer = beforePlayer,
								afterPlayer = afterPlayer
							};
							changePlayerInfos.Add(info);
						}
					}
						break;
				}
			}
			
			Find<DataHolder>("Info/All/PlayerInfo/List/Scroll/Data").Data = changePlayerInfos;
			
			// The empty notice appears when no slot changed.
			Find("Info/All/PlayerInfo/List/Empty").SetActive(changePlayerInfos.Count == 0);
		}
		
		/// <summary>
		/// The loop has no exit condition, so it ends only when Unity stops the coroutine, for
		/// example when the object is deactivated or destroyed. Redraw with OnReDraw_Player only
		/// flips visibility on rows that are already drawn.
		/// </summary>
		private IEnumerator Rolling_PPLevel()
		{
			while (true)
			{
				yield return new WaitForSeconds(rollingDelay);

				if (curRollingType == RollingType.PP)
				{
					curRollingType = RollingType.Level;
				}
				else
				{
					curRollingType = RollingType.PP;
				}
				
				Find<DataGridPanel>("Info/All/PlayerInfo/List/Scroll/Data").Redraw(OnReDraw_Player);
			}
		}

		private void Render_SkillCommon(GameObject go, LineupSkill lineupSkill)
		{
			SpriteStyles.LineupSkillGrade(go.Find<UISprite>("Grade/Sprite"), lineupSkill.GetSkillData().grade);
			go.Find<UILabel>("Name").text = CommonData.gameData.GetLineupSkillName(lineupSkill.skillCode);
			// The label shows the affected player count against the required count, for example
			// "(3/5)".
			go.Find<UILabel>("Condition").Text("({0}/{1})", lineupSkill.EffectedPlayerCount, lineupSkill.condition);
		}
		
		private void OnRender_ApplySkill(GameObject go, object value)
		{
			var skill = value as LineupSkill;
			
			Render_SkillCommon(go, skill);
			
			// The New badge marks skills that were not active before the change.
			go.Find("New").SetActive(skill.isSameSkill == false);
		}
		
		private void OnRender_ReleaseSkill(GameObject go, object value)
		{
			var skill = (LineupSkill) value;
			
			Render_SkillCommon(go, skill);
		}
		
		/// <summary>
		/// PP is worked out for the given lineup position. Both PP and level are filled in, and
		/// only their visibility follows curRollingType, so a newly drawn row matches the current
		/// rolling phase.
		/// </summary>
		private void Render_PlayerCommon(GameObject go, Player player, LineupPosition lineupPosition)
		{
			go.Find<DataHolder>("Card").Data = player;
			SpriteStyles.PlayerGradeMark(go.Find<UISprite>("Grade/Sprite"), player.PlayerOrigin);
			go.Find<UILabel>("Position/Label").text = I18nUtils.ToLocalizedString(player.PlayerOrigin.mainPosition, true);
			go.Find<UILabel>("PP/Value").text = player.GetPP(lineupPosition).ToString("N0");
			go.Find<UILabel>("Level").text = $"Lv.{player.level}";
			go.Find<UILabel>("Name/Label").text = player.DisplayName;
			
			go.Find("PP").SetActive(curRollingType == RollingType.PP);
			go.Find("Level").SetActive(curRollingType == RollingType.Level);
		}
		
		/// <summary>
		/// Only visibility changes here. This is enough because Render_PlayerCommon has already
		/// filled in both the PP and the level values.
		/// </summary>
		private void OnReDraw_Player(GameObject go, object value)
		{
			go.Find("Before/PP").SetActive(curRollingType == RollingType.PP);
			go.Find("After/PP").SetActive(curRollingType == RollingType.PP);
			go.Find("Before/Level").SetActive(curRollingType == RollingType.Level);
			go.Find("After/Level").SetActive(curRollingType == RollingType.Level);
		}
		
		/// <summary>
		/// Full player objects are looked up by id in each builder. The position label is built
		/// from the before side only. A pitcher position gets the slot number from GetOrder
		/// appended, except CL. Among non-pitchers, only BP gets the number appended.
		/// </summary>
		private void OnRender_Player(GameObject go, object value)
		{
			var data = (ChangePlayerData) value;
			
			var beforePlayer = beforeBuilder.GetPlayer(data.beforePlayer.playerId);
			var afterPlayer = afterBuilder.GetPlayer(data.afterPlayer.playerId);
			
			string lineupPostionStr = string.Empty;
			var lineupTeam = LineupPosition.B1;
			
			lineupTeam = data.beforePlayer.lineupPosition;
			
			if (LineupPositionUtils.IsPitcher(lineupTeam))
			{
				lineupPostionStr = lineupTeam == LineupPosition.CL ? I18nUtils.ToLocalizedString(lineupTeam, false) : $"{I18nUtils.ToLocalizedString(lineupTeam, false)}{LineupOrderUtils.GetOrder(data.lineupOrder)}";
			}
			else
			{
				lineupPostionStr = lineupTeam == LineupPosition.BP ? $"{I18nUtils.ToLocalizedString(lineupTeam, false)}{LineupOrderUtils.GetOrder(data.lineupOrder)}" : I18nUtils.ToLocalizedString(lineupTeam, false);
			}
			
			go.Find<UILabel>("Before/LineupPosition/Label").text = lineupPostionStr;
			
			Render_PlayerCommon(go.Find("Before"), beforePlayer, data.beforePlayer.lineupPosition);
			Render_PlayerCommon(go.Find("After"), afterPlayer, data.afterPlayer.lineupPosition);
		}

		/// <summary>
		/// The enum value is cast to int and used as the tab button index, so the order of the
		/// members must match the tab order.
		/// </summary>
		private enum Tab
		{
			Player,
			Skill,
		}
		
		private enum RollingType
		{
			PP,
			Level
		}
	}
}
