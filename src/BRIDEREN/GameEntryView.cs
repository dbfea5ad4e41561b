/*
 * Runs the pre-game intro that comes before the play view. Show reads the start parameters and
 * splits teams, lineups, lineup skills and power into a local side and an other side. After the
 * cover animation it runs three steps in turn: starting pitchers, team power with lineup skills,
 * and full rosters. skipStep holds the current step, and Update polls checkNextStepTime to
 * advance; the Next and Skip buttons feed the same path. When the parameters carry a sync, each
 * step's time is cut from what remains until the shared begin moment, and after step 2 the view
 * opens GamePlayView.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
	///<summary>
	/// 승리팀협동, 최강전
	///</summary> 
	public class GameEntryView : UIView
	{
		//물들어오기의 경우는 1P,2P의 어웨이 홈이 동일 하기 때문에, Params에 homeAway정보를 추가하지 않음. 혹시 몰라 넣음.
		//현재는 entryView는 보고 있지 않기 때문에, 미리 넣어 둠.
		// 이정보는 로컬플레이어가 하단에 정보 배치 하기 때문에 필요.
		private HomeAway myHomeAway;

		/// <summary>
		/// Local and other side data, both filled by SetInitData according to myHomeAway.
		/// </summary>
		private Team myTeam = null;
		private Team otherTeam = null;
		private IngameLineup myLineup = null;
		private IngameLineup otherLineup = null;
		/// <summary>
		/// Base team power before lineup skills. The total shown in step 1 is this plus the lineup
		/// skill power.
		/// </summary>
		int myDefaultTP = 0;
		int otherDefaultTP = 0;

		/// <summary>
		/// Lineup skill codes listed in step 1. SkipAddSkill binds these lists directly to the
		/// scroll panels, while ShowAddSkill copies them in one by one.
		/// </summary>
		List<int> myLineupSkills = new List<int>();
		List<int> otherLineupSkills = new List<int>();
		int myLineupSkillTP = 0;
		int otherLineupSkillTP = 0;

		[SerializeField]
		float autoNextStepTime = 2.0f;
		[SerializeField]
		float duration = 0.5f;  // tween duration 보다 길어야 순서대로 보여짐.
		[SerializeField]
		float duration_skill = 0.5f;	// 라인업 스킬이 추가되는 간격 시간.

		/// <summary>
		/// Time.time at which play should begin. A value of 0 means no sync, which keeps the Next
		/// button visible and lets each step run to its end.
		/// </summary>
		float endTime = 0;
		[SerializeField]
		protected ChangeCoverDisappear changeCoverDisappear;

		private GameStartDataParam startParam;
		private SimpleIngame simpleIngame;
		private IngameState ingameState;

		/// <summary>
		/// Resets the step state, hides both buttons and binds the data before ShowCoverDisappear
		/// starts step 0. playType is set on the same start parameters that are later passed to
		/// GamePlayView.
		/// </summary>
		public void Show(GameStartDataParam startParam)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, false);

            this.startParam = startParam;
            this.startParam.playType = GamePlayingType.Playing;

            checkNextStepTime = 0;
			skipStep = 0;

			endTime = 0;

			this.changeCoverDisappear.Show(startParam.MyTeamOrigin);

			// show logic
			Find("SkipBtn").SetActive(false);
			Find("NextBtn").SetActive(false);

			SetInitData();
			ShowLayer();

			StartCoroutine("ShowCoverDisappear");
		}

		protected override void OnFirstShow()
		{
			// Binds the list renderers and the button handlers used by every step.
			Find<DataScrollPanel>("SkillInfo/My/List/Scroll/Data").RenderItem = OnRender_Skill;
			Find<DataScrollPanel>("SkillInfo/Other/List/Scroll/Data").RenderItem = OnRender_Skill;

			Find<DataGridPanel>("PlayerInfo/My/List/Data").RenderItem = OnRender_Player;
			Find<DataGridPanel>("PlayerInfo/Other/List/Data").RenderItem = OnRender_Player;

			EventDelegate.Add(Find<UIButton>("SkipBtn").onClick, OnClick_SkipBtn);
			EventDelegate.Add(Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);
		}

		/// <summary>
		/// skipStep is the step now shown (0, 1 or 2); reaching 3 leaves for GamePlayView.
		/// checkNextStepTime is the Time.time at which to advance, and 0 means nothing is pending.
		/// </summary>
		int skipStep = 0;
		float checkNextStepTime = 0;

		void Update()
        {
			// Nothing advances while no deadline is pending, so steps move on only once a step
			// sets one or a button is pressed.
			if(checkNextStepTime > 0)
            {
				CheckAutoNextStep();
			}			
        }

		/// <summary>
		/// Every my/other value flips on myHomeAway. A local AWAY side takes the away team, lineup,
		/// skills and power, and the home values become the other side. The new IngameState is read
		/// here only for its two lineups.
		/// </summary>
		void SetInitData()
		{
			myHomeAway = startParam.MyHomeAway;

			simpleIngame = startParam.simpleIngame;
			ingameState = new IngameState();
			ingameState.Initialize(simpleIngame, "NORMAL");

			myTeam = (myHomeAway == HomeAway.AWAY) ? simpleIngame.awayTeam : simpleIngame.homeTeam;
			myLineup = (myHomeAway == HomeAway.AWAY) ? ingameState.AwayLineup : ingameState.HomeLineup;
			myLineupSkills = (myHomeAway == HomeAway.AWAY) ? simpleIngame.awayLineupSkillCodes : simpleIngame.homeLineupSkillCodes;
			myDefaultTP = (myHomeAway == HomeAway.AWAY) ? simpleIngame.awayDefaultPower : simpleIngame.homeDefaultPower;
			myLineupSkillTP = (myHomeAway == HomeAway.AWAY) ? simpleIngame.awayLineupSkillPower : simpleIngame.homeLineupSkillPower;

			otherTeam = (myHomeAway == HomeAway.AWAY) ? simpleIngame.homeTeam : simpleIngame.awayTeam;
			otherLineup = (myHomeAway == HomeAway.AWAY) ? ingameState.HomeLineup : ingameState.AwayLineup;
			otherLineupSkills = (myHomeAway == HomeAway.AWAY) ? simpleIngame.homeLineupSkillCodes : simpleIngame.awayLineupSkillCodes;
			otherDefaultTP = (myHomeAway == HomeAway.AWAY) ? simpleIngame.homeDefaultPower : simpleIngame.awayDefaultPower;
			otherLineupSkillTP = (myHomeAway == HomeAway.AWAY) ? simpleIngame.homeLineupSkillPower : simpleIngame.awayLineupSkillPower;

			SingletonMonoBehaviour<Ingame.MgrIngame>.Instance.SetActive(false);
		}

		void GoGamePlayingView()
		{
			// Stops sound effects left over from the intro before handing the same start
			// parameters to GamePlayView.
			Find("SkipBtn").SetActive(false);
			SingletonMonoBehaviour<SoundManager>.Instance.StopSFXSound();
			UIManager.Instance.View<GamePlayView>().Show(startParam);
		}

		IEnumerator ShowCoverDisappear()
		{
			// Waits for the cover animation, if the cover is active, before anything else runs.
			// endTime is fixed only after that, so the sync countdown is measured from when the
			// steps begin.
			if (this.changeCoverDisappear.gameObject.activeInHierarchy)
			{
				this.changeCoverDisappear.CoverDisappear();
				while (!this.changeCoverDisappear.AnimationEnd) yield return null;
				this.changeCoverDisappear.Hide();
			}

			if(startParam.sync != null)
            {
				// The remaining time is scaled from milliseconds to seconds. For example, 12000
				// sets endTime 12 s ahead.
				endTime = Time.time + startParam.sync.CalcBeginMillisRemain() * 0.001f;
            }			

			StartCoroutine("ShowStep_0", false);
		}

		IEnumerator ShowStep_0(bool bSkip)
		{
			Find("NextBtn").SetActive(false);

			Find("DefaultInfo").SetActive(false);
			Find("SkillInfo").SetActive(false);
			Find("PlayerInfo").SetActive(false);

			// With a sync, step 0 gets a fifth of the remaining time. At 10 s left it gets 2 s, so
			// the next step is due in 2 s and the animation plays in full. At 7.5 s left it gets
			// 1.5 s and plays instantly. At 4 s left it gets 0.8 s, so the step is dropped and
			// Update advances on its next check.
			if(bSkip == false && endTime > 0)
            {
				// 전 화면에서 다음 화면이 몇초 남았는지 계산.
				float diffTime = (endTime - Time.time) * 0.2f;

				// 남은 시간이 1초 이하면 다음단계로.
				if (diffTime < 1.0f)
				{
					// The deadline is set to now rather than 0, because 0 would mean nothing is
					// pending and Update would never advance.
					checkNextStepTime = Time.time;
					yield break;
				}

				checkNextStepTime = Time.time + diffTime;

				bSkip = diffTime < 2.0f;
			}			

			// Skip is offered only while the animation is going to play at full speed.
			Find("SkipBtn").SetActive(!bSkip);
			Find("StartPitcherInfo").SetActive(true);

			SetStartPitcherInfo();
			// The step waits for the tween coroutine, so the Next button and the auto timer appear
			// only afterwards.
			yield return StartCoroutine("ShowStartPitcherInfo", bSkip);

			// step 0 순수한 전체 연출이 끝났을 때, endTime 체크.
			if (checkNextStepTime == 0)
			{
				// checkNextStepTime is still 0 here only if no sync deadline was set for this
				// step. In that case the view advances autoNextStepTime after the animation, and
				// Next appears only without a sync.
				Find("NextBtn").SetActive(endTime == 0);
				checkNextStepTime = Time.time + autoNextStepTime;
			}
		}

		/// <summary>
		/// Fills both starting pitcher cards. The grade panel texture name is built from each
		/// pitcher's grade code.
		/// </summary>
		void SetStartPitcherInfo()
		{
			var content = Find("StartPitcherInfo");
			content.Find<DataHolder>("My/Card").Data = myLineup.Pitcher;
			content.Find<UILabel>("My/Name").text = myLineup.Pitcher.DisplayName;
			content.Find<UITexture>("My/Rarity").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("ingame", string.Format("ingame_gradepanel_{0}", PlayerGradeUtils.GetCode(myLineup.Pitcher.PlayerOrigin.grade)));
			content.Find<UILabel>("My/PP").text = myLineup.Pitcher.playerPower.ToString("N0");

			content.Find<DataHolder>("Other/Card").Data = otherLineup.Pitcher;
			content.Find<UILabel>("Other/Name").text = otherLineup.Pitcher.DisplayName;
			content.Find<UITexture>("Other/Rarity").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("ingame", string.Format("ingame_gradepanel_{0}", PlayerGradeUtils.GetCode(otherLineup.Pitcher.PlayerOrigin.grade)));
			content.Find<UILabel>("Other/PP").text = otherLineup.Pitcher.playerPower.ToString("N0");
		}

		IEnumerator ShowStartPitcherInfo(bool bSkip)
		{
			var myTween = this.Find<TweenPosition>("StartPitcherInfo/My");
			var otherTween = this.Find<TweenPosition>("StartPitcherInfo/Other");

			// With bSkip the tweens get zero duration, so the cards snap into place with no sound
			// or wait. The VS effect is switched on in both cases.
			myTween.duration = bSkip == false ? duration : 0;
			otherTween.duration = bSkip == false ? duration : 0;

			myTween.ResetToBeginning();
			otherTween.ResetToBeginning();

			myTween.PlayForward();
			otherTween.PlayForward();
			if (bSkip == false)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTRO");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_VS");
				yield return new WaitForSeconds(duration);
			}
			this.Find<EffectManager>("StartPitcherInfo/VS/Effect").Set(true);
		}

		IEnumerator ShowStep_1(bool bSkip)
		{
			Find("NextBtn").SetActive(false);
			Find("StartPitcherInfo").SetActive(false);

			// Step 1 gets half the remaining time. A full play needs two tweens of duration, plus
			// duration_skill for each row of the longer skill list, plus 1 s of slack. With the
			// defaults and 3 skills that is 0.5*2 + 0.5*3 + 1 = 3.5 s. So 8 s left gives 4 s and
			// plays in full, 6 s left gives 3 s and plays instantly, and under 2 s the step is
			// dropped.
			if (bSkip == false && endTime > 0)
			{
				// 전 화면에서 다음 화면이 몇초 남았는지 계산.
				float diffTime = (endTime - Time.time) * 0.5f;

				// 남은 시간이 2초 이하면 다음단계로.
				if (diffTime < 2.0f)
				{
					checkNextStepTime = Time.time;
					yield break;
				}

				// 라인업 스킬의 숫자.
				int maxCount = Mathf.Max(myLineupSkills.Count, otherLineupSkills.Count);
				float durationMax = (duration * 2) + (duration_skill * maxCount);

				checkNextStepTime = Time.time + diffTime;

				// 다 보여줄 수 있을만큼의 시간이 없다면 스킵.
				bSkip = diffTime < (durationMax + 1.0f);
			}

			Find("SkipBtn").SetActive(!bSkip);
			Find("DefaultInfo").SetActive(true);
			Find("SkillInfo").SetActive(true);

			SetDefaultInfo();
			// Default info animates first and skill info second. A skip or SetNextStep calls
			// StopAllCoroutines, which ends the nested ones as well.
			yield return StartCoroutine("ShowDefaultInfo", bSkip);

			yield return StartCoroutine("ShowSkillInfo", bSkip);

			// step 1 순수한 전체 연출이 끝났을 때, endTime 체크.
			if (checkNextStepTime == 0)
			{
				Find("NextBtn").SetActive(endTime == 0);
				checkNextStepTime = Time.time + autoNextStepTime;
			}
		}

		void SetDefaultInfo()
		{
			// The home/away labels mirror each other: the local side shows its own side and the
			// other side shows the opposite.
			Find<UILabel>("DefaultInfo/My/HomeAway/Label").text = myHomeAway == HomeAway.AWAY ? Localization.Get("ingame_ready_away") : Localization.Get("ingame_ready_home");
			Find<UILabel>("DefaultInfo/Other/HomeAway/Label").text = myHomeAway == HomeAway.AWAY ? Localization.Get("ingame_ready_home") : Localization.Get("ingame_ready_away");

			SpriteStyles.LargeTeamLogo(Find<UISprite>("DefaultInfo/My/TeamLogo/Sprite"), myTeam.preferedTeam.Value, true);
			SpriteStyles.LargeTeamLogo(Find<UISprite>("DefaultInfo/Other/TeamLogo/Sprite"), otherTeam.preferedTeam.Value, true);

		}

		IEnumerator ShowDefaultInfo(bool bSkip)
		{
			var myTween = this.Find<TweenPosition>("DefaultInfo/My");
			var otherTween = this.Find<TweenPosition>("DefaultInfo/Other");

			myTween.duration = bSkip == false ? duration : 0;
			otherTween.duration = bSkip == false ? duration : 0;

			myTween.ResetToBeginning();
			otherTween.ResetToBeginning();

			myTween.PlayForward();
			otherTween.PlayForward();

			if (bSkip == false)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTRO");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_VS");
				yield return new WaitForSeconds(duration);
			}
		}

		IEnumerator ShowSkillInfo(bool bSkip)
		{
			// Resets the power display to the base value with +0 before the tweens. When played,
			// ShowAddSkill then counts the skills in; when skipped, SkipAddSkill writes the final
			// state at once.
			var myObj = Find("SkillInfo/My");
			var otherObj = Find("SkillInfo/Other");

			myObj.Find<UILabel>("TeamName/Label").text = myTeam.name;
			otherObj.Find<UILabel>("TeamName/Label").text = otherTeam.name;

			myObj.Find<UILabel>("TP").text = string.Format("{0:N0}", myDefaultTP);
			otherObj.Find<UILabel>("TP").text = string.Format("{0:N0}", otherDefaultTP);

			myObj.Find<UILabel>("AddTP").text = string.Format("+{0:N0}", 0);
			otherObj.Find<UILabel>("AddTP").text = string.Format("+{0:N0}", 0);

			myObj.GetComponent<TweenPosition>().duration = bSkip == false ? duration : 0;
			otherObj.GetComponent<TweenPosition>().duration = bSkip == false ? duration : 0;

			myObj.GetComponent<TweenPosition>().ResetToBeginning();
			otherObj.GetComponent<TweenPosition>().ResetToBeginning();

			myObj.GetComponent<TweenPosition>().PlayForward();
			otherObj.GetComponent<TweenPosition>().PlayForward();

			if (bSkip == false)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTRO");
				yield return new WaitForSeconds(duration);

				yield return StartCoroutine("ShowAddSkill");
			}
			else
			{
				// Any count-in is stopped before the final values are written, so nothing
				// overwrites them later.
				StopCoroutine("ShowAddSkill");
				SkipAddSkill();
			}
		}
		
		IEnumerator ShowAddSkill()
		{
			// Adds one skill per side every duration_skill seconds, for as many rows as the longer
			// list has. With 3 local skills and 1 other skill there are 3 ticks: the other side
			// changes only on the first, and the skill sound plays on each. The added power shows
			// at the start; the totals and effects show only at the end.
			var myObj = Find("SkillInfo/My");
			var otherObj = Find("SkillInfo/Other");

			List<int> mySkills = new List<int>();
			List<int> otherSkills = new List<int>();

			myObj.Find<UILabel>("TeamName/Label").text = myTeam.name;
			otherObj.Find<UILabel>("TeamName/Label").text = otherTeam.name;

			myObj.Find<UILabel>("AddTP").text = string.Format("+{0:N0}", myLineupSkillTP);
			otherObj.Find<UILabel>("AddTP").text = string.Format("+{0:N0}", otherLineupSkillTP);

			int count = Mathf.Max(myLineupSkills.Count, otherLineupSkills.Count);
			for (int i = 0; i < count; i++)
			{
				// 라인업 스킬이 더해지는 텀.
				yield return new WaitForSeconds(duration_skill);

				if (i < myLineupSkills.Count)
				{
					mySkills.Add(myLineupSkills[i]);
					// The growing list is bound again on each tick so the panel redraws, and the
					// newest row is scrolled into view.
					myObj.Find<DataHolder>("List/Scroll/Data").Data = mySkills;
					myObj.Find<DataScrollPanel>("List/Scroll/Data").EnsureItemVisible(i);
					myObj.Find<UILabel>("Count").text = mySkills.Count.ToString();
				}

				if (i < otherLineupSkills.Count)
				{
					otherSkills.Add(otherLineupSkills[i]);
					otherObj.Find<DataHolder>("List/Scroll/Data").Data = otherSkills;
					otherObj.Find<DataScrollPanel>("List/Scroll/Data").EnsureItemVisible(i);
					otherObj.Find<UILabel>("Count").text = otherSkills.Count.ToString();
				}

				if(i < myLineupSkills.Count || i < otherLineupSkills.Count)
                {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_SKILL");
				}
			}

			// The power effect runs only when lineup skills add more than 0. The total is base
			// plus skill power, so 10,000 + 1,500 shows 11,500.
			myObj.Find<EffectManager>("TP").Set(myLineupSkillTP > 0);
			otherObj.Find<EffectManager>("TP").Set(otherLineupSkillTP > 0);
			myObj.Find<UILabel>("TP").text = string.Format("{0:N0}", myDefaultTP + myLineupSkillTP);
			otherObj.Find<UILabel>("TP").text = string.Format("{0:N0}", otherDefaultTP + otherLineupSkillTP);
		}

		void SkipAddSkill()
		{
			// Writes the same end state as ShowAddSkill with no waits, binding the full skill
			// lists at once.
			var myObj = Find("SkillInfo/My");
			var otherObj = Find("SkillInfo/Other");

			myObj.Find<DataHolder>("List/Scroll/Data").Data = myLineupSkills;
			otherObj.Find<DataHolder>("List/Scroll/Data").Data = otherLineupSkills;

			myObj.Find<UILabel>("AddTP").text = string.Format("+{0:N0}", myLineupSkillTP);
			otherObj.Find<UILabel>("AddTP").text = string.Format("+{0:N0}", otherLineupSkillTP);

			myObj.Find<UILabel>("Count").text = myLineupSkills.Count.ToString();
			otherObj.Find<UILabel>("Count").text = otherLineupSkills.Count.ToString();

			myObj.Find<EffectManager>("TP").Set(myLineupSkillTP > 0);
			otherObj.Find<EffectManager>("TP").Set(otherLineupSkillTP > 0);
			myObj.Find<UILabel>("TP").text = string.Format("{0:N0}", myDefaultTP + myLineupSkillTP);
			otherObj.Find<UILabel>("TP").text = string.Format("{0:N0}", otherDefaultTP + otherLineupSkillTP);
		}

		IEnumerator ShowStep_2(bool bSkip)
		{
			Find("NextBtn").SetActive(false);
			Find("SkillInfo").SetActive(false);

			// Step 2 uses all of the remaining time because it is the last step before play. Under
			// 1 s it is dropped, and under 2 s it plays instantly.
			if(bSkip == false && endTime > 0)
            {
				// 전 화면에서 다음 화면이 몇초 남았는지 계산.
				float diffTime = endTime - Time.time;

				// 남은 시간이 1초 이하면 다음단계로.
				if (diffTime < 1.0f)
				{
					checkNextStepTime = Time.time;
					yield break;
				}

				checkNextStepTime = Time.time + diffTime;

				bSkip = diffTime < 2.0f;
			}

			Find("SkipBtn").SetActive(!bSkip);
			Find("PlayerInfo").SetActive(true);

			SetPlayerInfo();
			yield return StartCoroutine("ShowPlayerInfo", bSkip);

			// step 2 순수한 전체 연출이 끝났을 때, endTime 체크.
			if (checkNextStepTime == 0)
			{
				Find("NextBtn").SetActive(endTime == 0);
				checkNextStepTime = Time.time + autoNextStepTime;
			}
		}

		void SetPlayerInfo()
		{
			var myObj = Find("PlayerInfo/My");
			var otherObj = Find("PlayerInfo/Other");

			myObj.Find<UILabel>("TeamName/Label").text = myTeam.name;
			otherObj.Find<UILabel>("TeamName/Label").text = otherTeam.name;

			// Each roster is the batters followed by the pitcher. They are copied into new lists
			// so adding the pitcher leaves the lineups unchanged.
			List<IngamePlayer> myPlayers = new List<IngamePlayer>(myLineup.Batters);
			myPlayers.Add(myLineup.Pitcher);

			List<IngamePlayer> otherPlayers = new List<IngamePlayer>(otherLineup.Batters);
			otherPlayers.Add(otherLineup.Pitcher);

			myObj.Find<DataHolder>("List/Data").Data = myPlayers;
			otherObj.Find<DataHolder>("List/Data").Data = otherPlayers;
		}

		IEnumerator ShowPlayerInfo(bool bSkip)
		{
			var myTween = this.Find<TweenPosition>("PlayerInfo/My");
			var otherTween = this.Find<TweenPosition>("PlayerInfo/Other");

			myTween.duration = bSkip == false ? duration : 0;
			otherTween.duration = bSkip == false ? duration : 0;

			myTween.ResetToBeginning();
			otherTween.ResetToBeginning();

			myTween.PlayForward();
			otherTween.PlayForward();
			if (bSkip == false)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTRO");
				yield return new WaitForSeconds(duration);
			}
		}

		void SetNextStep()
        {
			// Stops every step coroutine, hides both buttons, clears the deadline and starts the
			// following step without skip; after step 2 it opens GamePlayView. Update, the Next
			// button and dropped steps all arrive here.
			StopAllCoroutines();

			Find("NextBtn").SetActive(false);
			Find("SkipBtn").SetActive(false);

			skipStep++;
			checkNextStepTime = 0;

			if (skipStep == 1)
			{
				StartCoroutine("ShowStep_1", false);
			}
			else if (skipStep == 2)
			{
				StartCoroutine("ShowStep_2", false);
			}
			else
			{
				GoGamePlayingView();
			}
		}

		void CheckAutoNextStep()
        {			
            if(Time.time >= checkNextStepTime)
            {
				SetNextStep();
			}
		}

		void OnRender_Skill(GameObject go, object value)
		{
			// Each skill row shows the name looked up for its skill code.
			int skillId = (int)value;

			go.Find<UILabel>("Name").text = CommonData.gameData.GetLineupSkillName(skillId);
		}

		void OnRender_Player(GameObject go, object value)
		{
			var player = (IngamePlayer)value;

			go.Find<DataHolder>("Card").Data = player;
			SpriteStyles.PlayerGradeMark(go.Find<UISprite>("Grade/Sprite"), player.PlayerOrigin);
			// Batters show their batting order and field position. The pitcher shows the localized
			// pitcher abbreviation and its lineup position.
			go.Find<UILabel>("Order").text = player.IsBatter ? player.BattingOrder.ToString() : Localization.Get("common_position_pitcher_abbr");
			go.Find<UILabel>("Name").text = player.DisplayName;
			go.Find<UILabel>("Position/Label").text = player.IsBatter ? player.Position.ToLocalizedString(true) : player.lineupPosition.ToLocalizedString(true);
		}

		void OnClick_SkipBtn()
		{
			// Replays the current step at once with bSkip true instead of moving on.
			// checkNextStepTime is left unchanged, so a sync deadline that is already set still
			// advances on time.
			StopAllCoroutines();

			if (skipStep == 0)
			{
				StartCoroutine("ShowStep_0", true);
			}
			else if (skipStep == 1)
			{
				StartCoroutine("ShowStep_1", true);
			}
			else if (skipStep == 2)
			{
				StartCoroutine("ShowStep_2", true);
			}
			else
			{
				GoGamePlayingView();
			}
		}
        
        void OnClick_NextBtn()
		{			
			SetNextStep();
		}

        /// <summary>
        /// The empty override means the escape key has no effect while this view is up.
        /// </summary>
        internal override void OnEscapePressed()
        {
			// do not anything
        }
    }
}
