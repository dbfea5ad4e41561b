/*
 * Shows the result of a skill-block mix: the resulting block and the 3, 4 or 5 blocks that went
 * into it. There are two Open overloads. The plain one takes the result directly. The other takes
 * a guide reward, reads the result from its mixResult and keeps the reward so a tutorial dialogue
 * follows the animation. Both call SetInfo, which hides Close, binds blocks to the item slots and
 * plays the mixer clip. When OnAnimationEnd_Mixer runs, it starts the tutorial if a reward is
 * present and shows Close.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Valvador;
namespace BRIDEREN
{
    public class PlayerSkillBlockMixerCompletePopup : NGUIPopup
    {
		[UnityEngine.SerializeField] private UnityEngine.Animator animator;

		private PlayerSkillBlock resultBlock;
        private List<PlayerSkillBlock> selectedBlocks;

		/// <summary>
		/// A non-null value marks a tutorial run. OnAnimationEnd_Mixer checks it.
		/// </summary>
		private PromoteGuideReward promoteGuideReward = null;

		public PlayerSkillBlockMixerCompletePopup()
		{
		}

		public PopupState Open(PlayerSkillBlock resultBlock, List<PlayerSkillBlock> selectedBlocks)
		{
            this.resultBlock = resultBlock;
            this.selectedBlocks = selectedBlocks;

			// Cleared so that a reward from an earlier tutorial opening does not start the
			// dialogue again.
			this.promoteGuideReward = null;

			ShowLayer();

			SetInfo();

			return this.state;
		}

		public PopupState Open(PromoteGuideReward promoteGuideReward, List<PlayerSkillBlock> selectedBlocks)
		{
            this.promoteGuideReward = promoteGuideReward;
            this.selectedBlocks = selectedBlocks;

			// promoteGuideReward must not be null, because it is dereferenced here.
			this.resultBlock = promoteGuideReward.mixResult;

			ShowLayer();

			SetInfo();

			return this.state;
		}

		protected override void OnFirstShow()
		{
		}

		private void SetInfo()
		{
			Find("Close").SetActive(false);
            this.Find<DataHolder>("GetItem").Data = resultBlock;

            // The slot layout stays symmetric. Three blocks use the middle slots 1–3. Four blocks
            // skip the centre slot 2. Five blocks fill every slot. Any other count leaves the
            // slots as they were.
            switch (this.selectedBlocks.Count)
            {
                case 3:
                    Find("Item_0").SetActive(false);
                    Find("Item_1").SetActive(true);
                    Find("Item_2").SetActive(true);
                    Find("Item_3").SetActive(true);
                    Find("Item_4").SetActive(false);
                    this.Find<DataHolder>("Item_1").Data = selectedBlocks[0];
                    this.Find<DataHolder>("Item_2").Data = selectedBlocks[1];
                    this.Find<DataHolder>("Item_3").Data = selectedBlocks[2];
                    break;
                case 4:
                    Find("Item_0").SetActive(true);
                    Find("Item_1").SetActive(true);
                    Find("Item_2").SetActive(false);
                    Find("Item_3").SetActive(true);
                    Find("Item_4").SetActive(true);
                    this.Find<DataHolder>("Item_0").Data = selectedBlocks[0];
                    this.Find<DataHolder>("Item_1").Data = selectedBlocks[1];
                    this.Find<DataHolder>("Item_3").Data = selectedBlocks[2];
                    this.Find<DataHolder>("Item_4").Data = selectedBlocks[3];
                    break;
                case 5:
                    Find("Item_0").SetActive(true);
                    Find("Item_1").SetActive(true);
                    Find("Item_2").SetActive(true);
                    Find("Item_3").SetActive(true);
                    Find("Item_4").SetActive(true);
                    this.Find<DataHolder>("Item_0").Data = selectedBlocks[0];
                    this.Find<DataHolder>("Item_1").Data = selectedBlocks[1];
                    this.Find<DataHolder>("Item_2").Data = selectedBlocks[2];
                    this.Find<DataHolder>("Item_3").Data = selectedBlocks[3];
                    this.Find<DataHolder>("Item_4").Data = selectedBlocks[4];
                    break;
            }

			// Plays from time 0 so every opening restarts the animation.
			this.animator.Play("BlockMixer", 0, 0f);
		}

		private void OnAnimationEnd_Mixer()
		{
			// The dialogue runs as its own coroutine, so Close is shown at once rather than after
			// the tutorial.
			if (this.promoteGuideReward != null)
			{
				StartCoroutine(Tutorial_BlockMixResult());
			}

			Find("Close").SetActive(true);
		}

		private void PlaySoundKey(string soundKey)
		{
			SoundManager.Instance.PlaySoundByKey(soundKey);
		}


		private IEnumerator Tutorial_BlockMixResult()
		{
			// Waits for any scenario popup that is already open to close before opening its own.
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			// The two messages are queued in order, each with a one-shot talk animation followed
			// by a looping idle.
			var data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_C;
			data.ment = "tutorial_play_scenario_block_mixer_text07";
			data.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyIdle", loop = true });
			tutorial.AddMent(data);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_C;
			data.ment = "tutorial_play_scenario_block_mixer_text08";
			data.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyIdle", loop = true });
			tutorial.AddMent(data);

			// Closes the sequence after the queued messages.
			tutorial.AddEnd();
		}
    }
}
