/*
 * Shows a player's small card together with training progress for each ability of the player's
 * main position, and animates a freshly gained training bonus. `OnDataChange` lets the base class
 * set `player`/`origin`, then `SetInfo` fills the card and the per-ability labels. The label
 * arrays are indexed by each ability's position in
 * `PlayerAbilityTypeUtils.AllAbilities(origin.mainPosition)`, so each array must hold at least
 * that many entries. `ShowTrainingResult` reuses the same order to pick the effect label, and
 * `OnDisable` hides all effect labels again.
 */
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class PlayerInfo_Training : PlayerAbilityRenderer
    {
        [SerializeField]
        private PlayerCardSlot slot;

        /// <summary>
        /// Current training total per ability, in the same order as the ability list.
        /// </summary>
        [SerializeField]
        private UILabel[] curTrainings;

        [SerializeField]
        private UILabel[] maxTrainings;

        /// <summary>
        /// Pop-up bonus labels; they are hidden while the panel is disabled and shown one at a time
        /// by `ShowTrainingResult`.
        /// </summary>
        [SerializeField]
        private UILabel[] effectValues;

        public PlayerRenderer Card
        {
            get
            {
                return slot.Card;
            }
        }
        
        internal override void OnDataChange (object value)
        {
            base.OnDataChange (value);
            SetInfo ();
        }
        
        protected void SetInfo ()
        {
            if (player == null && origin == null) {
                return;
            }

            SetPlayerSamllCard();

            // Training totals exist only for owned players, so an origin-only entry shows just the
            // card.
            if (player != null) {
                SetTrainingInfo();
            }
        }

        protected void SetPlayerSamllCard ()
        {
            if (slot != null) {
                if (player != null) {
                    slot.Card.GetComponent<DataHolder> ().Data = player;
                } else if (origin != null) {
                    slot.Card.GetComponent<DataHolder> ().Data = origin;
                }
            }
        }

        private void OnDisable()
        {
            // Hiding the labels here means a bonus animation from an earlier visit does not
            // reappear when the panel is enabled again.
            for (int i = 0; i < effectValues.Length; ++i)
            {
                effectValues[i].gameObject.SetActive(false);
            }
        }

        private void SetTrainingInfo()
        {
            // Ability order depends on the main position, which ties each label slot to a
            // particular ability.
            PlayerAbilityType[] types = PlayerAbilityTypeUtils.AllAbilities(origin.mainPosition);
            for (int i = 0; i < types.Length; i++)
            {
                int trainingValue = 0;
                PlayerAbilityType abilityName = types[i];

                if (player.trainings != null)
                {
                    // All training records for this ability are summed; for example, records worth
                    // 1 and 2 display "+3".
                    List<Training> matchTrainings = player.trainings.FindAll(p => p.abilityType == abilityName);
                    if (matchTrainings.Count > 0)
                    {
                        foreach (Training training in matchTrainings)
                        {
                            trainingValue += training.abilityValue;
                        }
                    }
                }

                curTrainings[i].text = string.Format("+{0}", trainingValue);
                // The cap depends only on grade; an S_RARE player with a total of 3 shows "+3" and
                // "/2".
                maxTrainings[i].text = string.Format("/{0}", GetMaxTrainValue());
            }
        }

        private int GetMaxTrainValue()
        {
            int maxTrainValue = 0;
            // Grades without a case here get a cap of 0.
            switch(origin.grade) 
            {
                case PlayerGrade.RARE: 
                    maxTrainValue = 1;
                    break;
                case PlayerGrade.S_RARE: 
                    maxTrainValue = 2;
                    break;
                case PlayerGrade.SS_RARE:
                    maxTrainValue = 3;
                    break;
                case PlayerGrade.U_RARE:
                    maxTrainValue = 5;
                    break;
            }
            return maxTrainValue;
        }

        public void ShowTrainingResult(TrainingResult result)
        {
            PlayerAbilityType[] types = PlayerAbilityTypeUtils.AllAbilities(origin.mainPosition);
            for (int i = 0; i < types.Length; i++)
            {
                PlayerAbilityType abilityName = types[i];
                // Only the slot whose ability matches the result is updated; other labels keep
                // their current state.
                if (abilityName == result.abilityType)
                {
                    effectValues[i].text = string.Format("+{0}", result.abilityValue);
                    effectValues[i].gameObject.SetActive(true);
                    UITweener[] tweener = effectValues[i].gameObject.GetComponents<UITweener>();
                    foreach (UITweener twee in tweener)
                    {
                        // Rewinding before playing makes the tween restart from its first frame
                        // even if it ran before.
                        twee.ResetToBeginning();
                        twee.PlayForward();
                        SoundManager.Instance.PlaySoundByKey("TRAINING_CARD_COMPLETION");
                    }
                }
            }
        }
    }
}
