/*
 * Shows the result of a national battle game and animates how the player's fame, game points and
 * level changed. Open stores the server response, moves the result panel off screen, shows the
 * popup and calls RenderPopup. RenderPopup fills every label at its starting value and starts the
 * PlayResultAnimation coroutine. That coroutine slides the panel in, counts the fame up or down,
 * plays a level or division animation and then swaps the region art to the new level. The close
 * button and the Escape key stay disabled until the coroutine sets bPlayResultAnimationEnd.
 * Closing goes to the national battle scene, or first to a promotion popup when the response
 * carries a banner.
 */
using Valvador;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
	public class NB_GameResultPopup : NGUIPopup
	{
		public NB_GameResultPopup()
		{
		}

		public PopupState Open(NationalBattleGameResultRespone respone)
		{
			// The response must be stored first, because RenderPopup and every later handler read
			// it from this field.
			this.respone = respone;
			// This moves the panel off screen before the popup shows, so the slide-in in
			// PlayResultAnimation starts from the same place it tweens from.
			this.InitTween();
			base.ShowPopup();
			this.RenderPopup();
			return this.state;
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(this.Find<UIButton>("Info/CloseBtn").onClick, new EventDelegate.Callback(this.OnClick_CloseBtn));
			// Each event badge cell sends its press to the shared UI manager handler. The cells
			// are drawn by OnRender_EventBadge.
			this.Find<DataGridPanel>("Info/TweenObj/EventBadge/Data").AddChildEventListener(new DataEvents
			{
				OnPress = new Action<DataEventSource, bool>(NPBUIManager.Instance.OnPress_EventBadge)
			});
			this.Find<DataGridPanel>("Info/TweenObj/EventBadge/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_EventBadge);
		}

		protected override void OnShow()
		{
			// The event-bonus label starts hidden. Only PlayResultAnimation shows it again, and
			// only when eventGamePoint is greater than 0.
			this.Find("Info/TweenObj/GetGamePT/EventPT").SetActive(false);
		}

		private void Init_EventInfo()
		{
			// Only NATIONAL_BATTLE_GAME_POINT mode events become badges. With no matching events
			// the badge grid gets an empty list.
			List<ModeEvent> list = this.respone.gameResult.modeEvents.FindAll((ModeEvent p) => p.type == ModeEventType.NATIONAL_BATTLE_GAME_POINT);
			List<ModeBrigeEventInfo> data = ModeBrigeEventInfoUtils.ConvertData(list, LeagueType.NationalBattle);
			this.Find<DataHolder>("Info/TweenObj/EventBadge/Data").Data = data;
		}

		private void RenderPopup()
		{
			this.Init_EventInfo();
			// This resets the gate used by OnEscapePressed and hides the close button, so a second
			// Open cannot close mid-animation.
			this.bPlayResultAnimationEnd = false;
			this.Find("Info/CloseBtn").SetActive(false);
			NationalBattleLevel afterLevel = this.respone.gameResult.afterLevel;
			int num = (int)afterLevel;
			// The level-change event is sent only when the boundary number differs, not on every
			// level change.
			if (afterLevel.GetBoundaryNum() != this.respone.gameResult.beforeLevel.GetBoundaryNum())
			{
				SdkManager.Instance.SendAdjustNationalBattleLevelChangeEvent(afterLevel.GetBoundaryNum());
			}
			// The region art first shows the level from before the game. RenderCurrentLevel swaps
			// it to afterLevel later in the animation.
			this.Find<UITexture>("Info/RegionStep/Step").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", this.respone.gameResult.beforeLevel.GetTextureName());
			this.Find<UITexture>("Info/RegionStep/Step/Num").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", string.Format("txtNB_regionNum_{0}", this.respone.gameResult.beforeLevel.GetDepartment()));
			if (num >= 6 && num <= 10)
			{
				this.Find<UITexture>("Info/RegionStep/Step/EastWest").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", (this.respone.gameResult.prefecture.GetEastNWest() != EastNWest.EAST) ? "iconNB_Title_Step3_West" : "iconNB_Title_Step3_East");
				this.Find("Info/RegionStep/Step/EastWest").SetActive(true);
			}
			else
			{
				this.Find("Info/RegionStep/Step/EastWest").SetActive(false);
			}
			// Fame counting is skipped only when the player had 0 fame and gained none. For
			// example, before 0 and add -5 leaves the label at "0" with no tween, while before 120
			// and add -10 shows 120 and then counts down to famePoint.
			bool flag = true;
			if (this.respone.gameResult.beforeFamePoint == 0 && this.respone.gameResult.addFamePoint <= 0)
			{
				flag = false;
			}
			else
			{
				flag = true;
			}
			this.Find<UILabel>("Info/CurrentFame").text = ((!flag) ? "0" : this.respone.gameResult.beforeFamePoint.ToString("N0"));
			// Zero counts as the minus case, so addFamePoint 0 shows the FameMinus label with 0.
			// The activations below use the same > 0 / <= 0 split, so exactly one of the two
			// labels is visible.
			if (this.respone.gameResult.addFamePoint > 0)
			{
				NGUIUtils.Text(this.Find<UILabel>("Info/TweenObj/FameAdd"), Localization.Get("NB_GameResult_honorNumAdd"), new object[]
				{
					this.respone.gameResult.addFamePoint
				});
			}
			else
			{
				NGUIUtils.Text(this.Find<UILabel>("Info/TweenObj/FameMinus"), Localization.Get("NB_GameResult_honorNumMinus"), new object[]
				{
					Mathf.Abs(this.respone.gameResult.addFamePoint)
				});
			}
			this.Find("Info/TweenObj/FameAdd").SetActive(this.respone.gameResult.addFamePoint > 0);
			this.Find("Info/TweenObj/FameMinus").SetActive(this.respone.gameResult.addFamePoint <= 0);
			// The double-fame mark shows only when fame rose and famePointBuff is set.
			this.Find("Info/TweenObj/FameAdd/DoubleFame").SetActive(this.respone.gameResult.addFamePoint > 0 && this.respone.gameResult.famePointBuff);
			NGUIUtils.Text(this.Find<UILabel>("Info/TweenObj/GetGamePT"), " +{0}", new object[]
			{
				this.respone.gameResult.addGamePoint
			});
			// Rendering returns at once. Everything after this point is timed by the coroutine.
			base.StartCoroutine(this.PlayResultAnimation(flag));
		}

		private void InitTween()
		{
			this.Find<Transform>("Info/TweenObj").localPosition = new Vector3(-700f, 0f, 0f);
		}

		private void FixedUpdate()
		{
			// While isPlaySound is true, this paces repeated ticks over one second. The interval
			// is 1 / |famePoint - beforeFamePoint| seconds, so a change of 20 points gives a tick
			// every 0.05 s. After 1 s the counter resets and the sound stops.
			if (this.totalElapsedTime <= 1f && this.isPlaySound)
			{
				float num = 1f / Mathf.Abs((float)(this.respone.gameResult.famePoint - this.respone.gameResult.beforeFamePoint));
				this.elapsedTime += Time.deltaTime;
				this.totalElapsedTime += Time.deltaTime;
				if (this.elapsedTime >= num)
				{
					SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_13", false, true);
					this.elapsedTime = 0f;
				}
				if (this.totalElapsedTime >= 1f)
				{
					this.totalElapsedTime = 0f;
					this.isPlaySound = false;
				}
			}
		}

		private IEnumerator PlayResultAnimation(bool isPlayFameAnimation)
		{
			// With an event bonus, the game point label counts from addGamePoint up to
			// TotalGamePoint over 1 s, and the bonus amount is shown beside it.
			if (this.respone.gameResult.eventGamePoint > 0)
			{
				NGUIUtils.Text(this.Find<UILabel>("Info/TweenObj/GetGamePT/EventPT"), " +{0}", new object[]
				{
					this.respone.gameResult.eventGamePoint
				});
				this.Find("Info/TweenObj/GetGamePT/EventPT").SetActive(true);
				TweenValue.Begin(this.Find("Info/TweenObj/GetGamePT"), 1f, "{0:N0}", (float)this.respone.gameResult.addGamePoint, (float)this.respone.gameResult.TotalGamePoint);
			}
			// The panel slides from x = -700 to the centre over 0.5 s. The wait of 0.8 s that
			// follows lets the slide finish before the fame count starts.
			TweenPosition tp = TweenPosition.Begin(this.Find("Info/TweenObj"), 0.5f, Vector3.zero);
			tp.from = new Vector3(-700f, 0f, 0f);
			tp.to = Vector3.zero;
			SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_14");
			yield return new WaitForSeconds(0.8f);
			if (isPlayFameAnimation)
			{
				// Fame counts from beforeFamePoint to famePoint over 1 s, formatted with thousands
				// separators.
				TweenValue tv = TweenValue.Begin(this.Find("Info/CurrentFame"), 1f, "{0:N0}", (float)this.respone.gameResult.beforeFamePoint, (float)this.respone.gameResult.famePoint);
				SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_13");
				this.Find<EffectManager>("Info/CurrentFame").Set(true);
				yield return new WaitForSeconds(0.3f);
				// diffValue is before minus after, so a larger afterLevel value gives a negative
				// diff and plays a Down animation. For example, before 3 and after 7 gives -4 and
				// plays DivisionDown, while before 5 and after 4 gives 1 and plays LevelUp.
				int diffValue = (int)this.respone.gameResult.beforeLevel - (int)this.respone.gameResult.afterLevel;
				if (!this.respone.gameResult.beforeLevel.Equals(this.respone.gameResult.afterLevel))
				{
					// A change of exactly 4 in either direction is treated as a division change.
					// Any other change is a level change.
					if (Mathf.Abs(diffValue) == 4)
					{
						if (diffValue < 0)
						{
							this.upDownAnimator.Play("DivisionDown");
							SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_11");
							yield return new WaitForSeconds(0.3f);
							// The region art is swapped part way into the animation, after 0.3 s
							// for a division change and 0.6 s for a level change. When fame is not
							// animated, or the level is unchanged, the art keeps showing
							// beforeLevel.
							this.RenderCurrentLevel();
						}
						else
						{
							this.upDownAnimator.Play("DivisionUp");
							SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_10");
							yield return new WaitForSeconds(0.3f);
							this.RenderCurrentLevel();
						}
					}
					else if (diffValue < 0)
					{
						this.upDownAnimator.Play("LevelDown");
						SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_11");
						yield return new WaitForSeconds(0.6f);
						this.RenderCurrentLevel();
					}
					else
					{
						this.upDownAnimator.Play("LevelUp");
						SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_10");
						yield return new WaitForSeconds(0.6f);
						this.RenderCurrentLevel();
					}
				}
			}
			// This is reached on every path, so the close button and the Escape key always become
			// usable once the sequence ends.
			this.bPlayResultAnimationEnd = true;
			this.Find("Info/CloseBtn").SetActive(true);
			yield break;
		}

		/// <summary>
		/// Draws the region art for afterLevel: the step texture, the number texture and the
		/// east/west icon. The icon is shown only when the level value is between 6 and 10
		/// inclusive.
		/// </summary>
		private void RenderCurrentLevel()
		{
			NationalBattleLevel afterLevel = this.respone.gameResult.afterLevel;
			int num = (int)afterLevel;
			if (num >= 6 && num <= 10)
			{
				this.Find<UITexture>("Info/RegionStep/Step/EastWest").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", (this.respone.gameResult.prefecture.GetEastNWest() != EastNWest.EAST) ? "iconNB_Title_Step3_West" : "iconNB_Title_Step3_East");
				this.Find("Info/RegionStep/Step/EastWest").SetActive(true);
			}
			else
			{
				this.Find("Info/RegionStep/Step/EastWest").SetActive(false);
			}
			this.Find<UITexture>("Info/RegionStep/Step").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", this.respone.gameResult.afterLevel.GetTextureName());
			this.Find<UITexture>("Info/RegionStep/Step/Num").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", string.Format("txtNB_regionNum_{0}", this.respone.gameResult.afterLevel.GetDepartment()));
		}

		private void GotoNationalBattleView()
		{
			// A new loading parameter object is built on each call and filled with the result, and
			// only then is the scene loaded.
			CommonData.gameData.nationalBattleLoadingParam = new LoadingParam_NationalBattle();
			CommonData.gameData.nationalBattleLoadingParam.beforeLevel = this.respone.gameResult.beforeLevel;
			CommonData.gameData.nationalBattleLoadingParam.afterLevel = this.respone.gameResult.afterLevel;
			CommonData.gameData.nationalBattleLoadingParam.famePoint = this.respone.gameResult.famePoint;
			CommonData.gameData.nationalBattleLoadingParam.addFamePoint = this.respone.gameResult.addFamePoint;
			CommonData.gameData.nationalBattleLoadingParam.addGamePoint = this.respone.gameResult.addGamePoint;
			UIManager.Instance.LoadLevel("NationalBattle", "NationalBattleView");
		}

		private void OnRender_EventBadge(GameObject go, object value)
		{
			ModeBrigeEventInfo modeBrigeEventInfo = (ModeBrigeEventInfo)value;
			go.Find<UISprite>(string.Empty).spriteName = modeBrigeEventInfo.badgeSprite;
		}

		private void OnClick_CloseBtn()
		{
			// Without a banner the popup goes straight to the national battle scene. With a
			// banner, the promotion popup opens first, and only its cancel callback continues to
			// the scene.
			if (this.respone.banner == null)
			{
				this.GotoNationalBattleView();
			}
			else
			{
				PopupState popupState = UIManager.Instance.Popup<PromotionPopup>().Open(this.respone.banner);
				popupState.OnCancel = delegate(PopupState p)
				{
					this.GotoNationalBattleView();
				};
			}
		}

		internal override void OnEscapePressed()
		{
			// Escape is ignored until the result animation has finished, the same rule that keeps
			// the close button hidden.
			if (this.bPlayResultAnimationEnd)
			{
				this.OnClick_CloseBtn();
			}
		}

		[SerializeField]
		private Animator upDownAnimator;

		/// <summary>
		/// This holds the response for the popup's whole life. Every render step and the close path
		/// read it.
		/// </summary>
		private NationalBattleGameResultRespone respone;

		/// <summary>
		/// This is false from the start of RenderPopup until PlayResultAnimation finishes. It gates
		/// OnEscapePressed.
		/// </summary>
		private bool bPlayResultAnimationEnd;

		private bool isPlaySound;

		private float totalElapsedTime;

		private float elapsedTime;
	}
}
