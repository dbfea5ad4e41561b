/*
 * Shows a training result as a roulette over five ability slots. Open stores the card as it was
 * before, the step and the result, then starts SetInfo. SetInfo hides OK and runs Init, which
 * draws the step, the before-training stats and a random highlight sequence that ends on the
 * trained ability. After showDelayTime it runs ShowResult and then shows OK. ShowResult moves the
 * highlight along that sequence with growing pauses, then plays the value effect. Finally it
 * redraws the stats from the card's current data.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace BRIDEREN
{
    public class PlayerTrainingResultPopup : Valvador.NGUIPopup
    {
        private Player beforePlayer;
		private int step;
		private TrainingResult result;

		/// <summary>
		/// delayTime is the longest pause between highlight steps, checkTime controls how fast
		/// pauses grow toward it, and randomCount is the number of random steps before the final
		/// one.
		/// </summary>
		[UnityEngine.SerializeField] private float delayTime = 2f;
		[UnityEngine.SerializeField] private float checkTime = 4f;
		[UnityEngine.SerializeField] private float showDelayTime = 1f;
		[UnityEngine.SerializeField] private int randomCount = 20;
		/// <summary>
		/// Holds randomCount slot indices from 0 to 4, no two in a row equal, followed by the
		/// result slot.
		/// </summary>
		private List<int> randomIndex = new List<int>();

		public PlayerTrainingResultPopup()
		{
		}

		public Valvador.PopupState Open(Player beforePlayer, int step, TrainingResult result)
		{
			this.beforePlayer = beforePlayer;
			this.step = step;
			this.result = result;

			ShowLayer();

			StartCoroutine(SetInfo());

			return this.state;
		}

		private IEnumerator SetInfo()
		{
			Find("OK").SetActive(false);

			Init();

			yield return new UnityEngine.WaitForSeconds(this.showDelayTime);

			yield return StartCoroutine(ShowResult());

			Find("OK").SetActive(true);
		}

		private void Init()
		{
			this.Find<UILabel>("Step").text = string.Format("STEP {0}", this.step);
			this.Find<Valvador.DataHolder>("Card").Data = this.beforePlayer;

			Init_SelectionInfo();
			SetAbilityInfo(this.beforePlayer);

			// The layout has a fixed five slots, so every highlight, cursor and effect starts off.
			for (int i = 0; i < 5; ++i)
			{
				this.Find<UITexture>("Result/{0}", i).alpha = 0.5f;
				this.Find<EffectManager>("Result/{0}/Cursor", i).Set(false);
				this.Find<EffectManager>("PlayerAbility/Ability/{0}/Cursor", i).Set(false);
				Find("Result/{0}/Cursor", i).SetActive(false);
				Find("PlayerAbility/Ability/{0}/Cursor", i).SetActive(false);
				Find("PlayerAbility/Ability/{0}/EffectValue", i).SetActive(false);
			}
		}

		private void Init_SelectionInfo()
		{
			this.randomIndex.Clear();
			var index = 0;
			var prev = -1;
			// A roll equal to the previous one is rolled again: the sequence 3,1,1 keeps only the
			// first 1.
			while (this.randomIndex.Count < this.randomCount)
			{
				index = UnityEngine.Random.Range(0, 5);
				if (index != prev)
				{
					prev = index;
					this.randomIndex.Add(index);
				}
			}

			// Batter ability types map straight to slots 0–4. Pitcher types are offset by 5, so
			// type value 7 lands in slot 2.
			if (this.beforePlayer.IsBatter == true)
			{
				this.randomIndex.Add((int)this.result.abilityType);
			}
			else
			{
				this.randomIndex.Add((int)this.result.abilityType - 5);
			}

			UnityEngine.Texture texture = null;
			// The step picks the ball texture: step 1 is old, steps 2–3 bronze, steps 4–6 silver,
			// and any other step gold.
			switch (this.step)
			{
			case 1:
				texture = Valvador.ResourceLoader.Instance.LoadFrom<UnityEngine.Texture>("common", "old_ball");
				break;
			case 2:
			case 3:
				texture = Valvador.ResourceLoader.Instance.LoadFrom<UnityEngine.Texture>("common", "bronze_ball");
				break;
			case 4:
			case 5:
			case 6:
				texture = Valvador.ResourceLoader.Instance.LoadFrom<UnityEngine.Texture>("common", "silver_ball");
				break;
			default:
				texture = Valvador.ResourceLoader.Instance.LoadFrom<UnityEngine.Texture>("common", "gold_ball");
				break;
			}

			var result = Find("Result");
			var abilities = PlayerAbilityTypeUtils.AllAbilities(this.beforePlayer.PlayerOrigin.mainPosition);
			for (int i = 0; i < abilities.Length; i++)
			{
				Valvador.NGUIUtils.MainTexture(Valvador.UIUtils.Find<UITexture>(result, "{0}", i), texture);
				Valvador.UIUtils.Find<UILabel>(result, "{0}/Label", i).text = abilities[i].ToLocalizedString();
			}
		}

		private void SetAbilityInfo(Player player)
		{
			var parent = Find("PlayerAbility");
			var abilities = PlayerAbilityTypeUtils.AllAbilities(player.PlayerOrigin.mainPosition);
			for (int i = 0; i < abilities.Length; i++)
			{
				// Sums abilityValue over this card's trainings on this ability. A null trainings
				// list leaves the sum at 0.
				var trainingValue = 0;
				var abilityName = abilities[i];
				if (player.trainings != null)
				{
                    var trainings = player.trainings.FindAll(p => p.abilityType == abilityName && p.abilityType != null);
					if (trainings.Count > 0)
					{
						foreach (var training in trainings)
						{
							trainingValue += training.abilityValue;
						}
					}
				}

				// The base value comes from playerAbility. Training bonuses are shown separately
				// as +N.
				var rawValue = abilityName.GetValue(player.playerAbility);

				Valvador.UIUtils.Find<UILabel>(parent, "Ability/{0}/Name", i).text = abilityName.ToLocalizedString();
				LableStyles.AbilityValueColor(Valvador.UIUtils.Find<UILabel>(parent, "Ability/{0}/Value", i), rawValue);
				Valvador.UIUtils.Find<UILabel>(parent, "Ability/{0}/CurTraining", i).text = string.Format("+{0}", trainingValue);
				Valvador.UIUtils.Find<UILabel>(parent, "Ability/{0}/MaxTraining", i).text = string.Format("/{0}", GetMaxTrainValue(player));
			}
		}

		/// <summary>
		/// The training cap comes from grade: RARE 1, S_RARE 2, SS_RARE 3, U_RARE 5. Any other
		/// grade gets 0.
		/// </summary>
		private int GetMaxTrainValue(Player player)
		{
			var maxValue = 0;
			switch (player.PlayerOrigin.grade)
			{
			case PlayerGrade.RARE:
				maxValue = 1;
				break;
			case PlayerGrade.S_RARE:
				maxValue = 2;
				break;
			case PlayerGrade.SS_RARE:
				maxValue = 3;
				break;
			case PlayerGrade.U_RARE:
				maxValue = 5;
                break;
			}

			return maxValue;
		}

		private IEnumerator ShowResult()
		{
			var t = 0f;
			// The last entry is the trained ability's slot, added after the random steps.
			var resultIndex = this.randomIndex[this.randomIndex.Count - 1];
			foreach (var index in this.randomIndex)
			{
				// t grows by one frame's deltaTime over checkTime per step. With deltaTime 0.016
				// and checkTime 4, t reaches about 0.084 after 21 steps, giving a pause of about
				// 0.17s with delayTime 2. Lerp clamps t, so a pause never exceeds delayTime.
				t += UnityEngine.Time.deltaTime / this.checkTime;

				var delay = UnityEngine.Mathf.Lerp(0f, this.delayTime, t);
				yield return new UnityEngine.WaitForSeconds(delay);

				SoundManager.Instance.PlaySoundByKey("BINGO_EVENT_03");
				for (int i = 0; i < 5; ++i)
				{
                    this.Find<UITexture>("Result/{0}", i).alpha = i == index ? 1f : 0.5f;
                    Find("Result/{0}/Cursor", i).SetActive(i == index);
                    Find("PlayerAbility/Ability/{0}/Cursor", i).SetActive(i == index);
				}
			}

			SoundManager.Instance.PlaySoundByKey("BINGO_EVENT_04");
			this.Find<EffectManager>("Result/{0}/Cursor", resultIndex).Set(true);
			this.Find<EffectManager>("PlayerAbility/Ability/{0}/Cursor", resultIndex).Set(true);
			var go = Find("PlayerAbility/Ability/{0}/EffectValue", resultIndex);
			go.GetComponent<UILabel>().text = string.Format("+{0}", this.result.abilityValue);
			go.SetActive(true);
			var tweens = go.GetComponents<UITweener>();
			// Each tweener restarts from its start. The completion sound plays once per tweener.
			foreach (var tween in tweens)
			{
				tween.ResetToBeginning();
				tween.PlayForward();
                SoundManager.Instance.PlaySoundByKey("TRAINING_CARD_COMPLETION");
			}

			// The card is looked up again in CommonData so the shown stats include the new
			// training. beforePlayer still holds the earlier values.
			SetAbilityInfo(CommonData.FindPlayer(this.beforePlayer.id));
		}
	}
}
