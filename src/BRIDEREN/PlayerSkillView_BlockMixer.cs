/*
 * A Unity UI layer where the player picks skill blocks of one grade as mix materials and sends
 * them to the server to be mixed. Show stores the mix infos and builds per-grade block counts
 * through Init. If the mixer promote guide is not yet done, it first fetches a temporary guide
 * reward and then initializes. Picking a tab sets the grade, resets the working counts from a
 * snapshot, and calls SetInfo, which redraws the list, description, slots, grade marks and
 * buttons. Each server coroutine holds Loading while waiting and, on success, rebuilds the state
 * from the returned status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerSkillView_BlockMixer : UILayer
	{
		public override UILayerTypes LayerType => UILayerTypes.Default;

		[SerializeField]
		private PlayerSkillView skillView;

		/// <summary>
		/// Working copy of block counts per grade, one entry per block type; a unit is taken off
		/// here when it is moved into selectionBlocks and put back when its slot is cleared.
		/// </summary>
		private Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>> dicBlockDatas;

		/// <summary>
		/// Snapshot of the server counts taken at the end of Init; it is null until Init first
		/// runs, and tab changes and auto-select reset the working copy from it.
		/// </summary>
		private Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>> dicBlockDatas_init;

		private TabButtonController tabControl;

		private PlayerSkillBlockMixInfos mixInfos;

		private int currentTab;

		/// <summary>
		/// Chosen materials, each with quantity 1; several entries may share a block type, and
		/// Count is compared with minSelection and maxSelection.
		/// </summary>
		private List<PlayerSkillBlock> selectionBlocks = new List<PlayerSkillBlock>();

		private PlayerSkillBlockGrade selectedGrade = PlayerSkillBlockGrade.BRONZE;

		/// <summary>
		/// Derived by SetMinMaxSelectCount from the material counts in the grade's mix infos; both
		/// stay 0 when the grade has no mix info.
		/// </summary>
		private int minSelection;

		private int maxSelection;

		/// <summary>
		/// Non-null only while the guide reward is pending; during that time the mix costs 0, the
		/// cost label reads FREE and the tutorial can start.
		/// </summary>
		private PromoteGuideReward promoteGuideReward;

		/// <summary>
		/// List indexes of the blocks the tutorial points at; the null check in SetListData builds
		/// it only once, so the tutorial starts at most once.
		/// </summary>
		private List<int> promoteBlockIndex;

		public void Show(PlayerSkillBlockMixInfos mixInfos)
		{
			this.mixInfos = mixInfos;
			ShowLayer();
			// When the guide is not done, Init is left to the coroutine, which runs it only after
			// the temporary reward has replaced mixInfos.status.
			if (!CommonData.user.promoteGuideData.playerSkillBlockMixer)
			{
				StartCoroutine(PostPromoteGuideTempReward());
				return;
			}
			// Init must run before the tab is selected, because OnSelectedTab does nothing while
			// dicBlockDatas_init is null.
			Init();
			tabControl.SelectIndex = 0;
		}

		protected override void OnFirstShow()
		{
			tabControl = Find<TabButtonController>("TabBtn");
			tabControl.onSelected = OnSelectedTab;
			// Each grade has its own grid panel, found by the grade's enum name in the path.
			foreach (PlayerSkillBlockGrade value in Enum.GetValues(typeof(PlayerSkillBlockGrade)))
			{
				Find<DataGridPanel>("{0}/Scroll/Data", value).RenderItem = OnRender_BlockItem;
				Find<DataGridPanel>("{0}/Scroll/Data", value).AddChildEventListener(new DataEvents
				{
					OnClick = OnClick_BlockItem
				});
			}
			// There are five fixed slot objects, matching the five-slot loop in
			// UpdateMaterialSelections.
			for (int i = 0; i < 5; i++)
			{
				PlayerSkillBlockItemRenderer blockItem = Find<PlayerSkillBlockItemSlot>("Selections/Slot_{0}/Block", i).BlockItem;
				UIEventListener.Get(blockItem.gameObject).onClick = OnClick_SelectionSlot;
			}
			Find("Button/DevAddBlockBtn").SetActive(NPBUIManager.Instance.IsShowTestBtn(bStageShow: true));
			EventDelegate.Add(Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
			EventDelegate.Add(Find<UIButton>("Button/MixBtn").onClick, OnClick_MixBtn);
			EventDelegate.Add(Find<UIButton>("Button/AutoBtn").onClick, OnClick_AutoBtn);
			EventDelegate.Add(Find<UIButton>("Button/DevAddBlockBtn").onClick, OnClick_DevAddBlockBtn);
		}

		private void Init()
		{
			dicBlockDatas = new Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>>();
			foreach (PlayerSkillBlockGrade grade in Enum.GetValues(typeof(PlayerSkillBlockGrade)))
			{
				List<PlayerSkillBlock> list = new List<PlayerSkillBlock>();
				// A grade missing from the status gets quantity 0 for every block type.
				PlayerSkillBlockStatus playerSkillBlockStatus = mixInfos.status.Find((PlayerSkillBlockStatus p) => p.grade == grade);
				// Every block type gets an entry, even at zero, so each grade's list always has
				// the same types in the same order.
				foreach (PlayerSkillBlockType blockType in Enum.GetValues(typeof(PlayerSkillBlockType)))
				{
					list.Add(new PlayerSkillBlock
					{
						type = blockType,
						grade = grade,
						quantity = ((playerSkillBlockStatus != null) ? playerSkillBlockStatus.GetBlockCount(blockType) : 0)
					});
				}
				dicBlockDatas.Add(grade, list);
			}
			// A deep clone keeps the snapshot unchanged while the working copy is decremented by
			// selections.
			dicBlockDatas_init = dicBlockDatas.DeepClone();
		}

		private void SetInfo()
		{
			// SetListData goes first because it recomputes minSelection and maxSelection, which
			// the later steps read.
			SetListData();
			UpdateSelectionDescription();
			UpdateMaterialSelections();
			UpdateObtainableGrade();
			SetState_Button();
		}

		private void SetListData()
		{
			SetMinMaxSelectCount();
			foreach (PlayerSkillBlockGrade value in Enum.GetValues(typeof(PlayerSkillBlockGrade)))
			{
				Find<DataHolder>("{0}/Scroll/Data", value).Data = dicBlockDatas[value];
			}
			// Runs only on the first refresh while a guide reward exists. It records one list
			// index per owned block type, up to maxSelection. Example: maxSelection 3 with types A
			// and B owned gives the indexes of A and B.
			if (!(promoteGuideReward == null) && promoteBlockIndex == null)
			{
				promoteBlockIndex = new List<int>();
				List<PlayerSkillBlock> list = dicBlockDatas[selectedGrade].FindAll((PlayerSkillBlock p) => p.quantity > 0);
				foreach (PlayerSkillBlock item in list)
				{
					promoteBlockIndex.Add(Find<DataGridPanel>("{0}/Scroll/Data", selectedGrade).FindDataHolder(item).Index);
					if (promoteBlockIndex.Count >= maxSelection)
					{
						break;
					}
				}
				StartCoroutine(Tutorial_BlockMixer());
			}
		}

		private void SetMinMaxSelectCount()
		{
			minSelection = 0;
			maxSelection = 0;
			List<PlayerSkillBlockMixInfo> mixInfo = mixInfos.GetMixInfo(selectedGrade);
			if (mixInfo == null)
			{
				return;
			}
			if (mixInfo.Count > 1)
			{
				// Sorting by material puts the smallest count first. Example: materials 5, 3, 4
				// give min 3 and max 5.
				mixInfo.Sort((PlayerSkillBlockMixInfo x, PlayerSkillBlockMixInfo y) => x.material.CompareTo(y.material));
				minSelection = mixInfo[0].material;
				maxSelection = mixInfo[mixInfo.Count - 1].material;
			}
			else
			{
				minSelection = mixInfo[0].material;
				maxSelection = minSelection;
			}
		}

		private void UpdateSelectionDescription()
		{
			string text = string.Empty;
			if (selectedGrade != PlayerSkillBlockGrade.PLATINUM)
			{
				int num = 0;
				List<PlayerSkillBlockMixInfo> mixInfo = mixInfos.GetMixInfo(selectedGrade);
				if (mixInfo != null)
				{
					// Only infos with upperGradeFactor set count; the smallest of their material
					// counts is shown, or 0 if none. If mixInfo is null the text stays empty.
					List<PlayerSkillBlockMixInfo> list = mixInfo.FindAll((PlayerSkillBlockMixInfo p) => p.upperGradeFactor);
					if (list.Count > 0)
					{
						list.Sort((PlayerSkillBlockMixInfo x, PlayerSkillBlockMixInfo y) => x.material.CompareTo(y.material));
						num = list[0].material;
					}
					text = string.Format(Localization.Get("playerSkill_BlockMixer_Condition"), num);
				}
			}
			else
			{
				// The top grade shows maxSelection instead.
				text = string.Format(Localization.Get("playerSkill_BlockMixer_Condition_1"), maxSelection);
			}
			Find<UILabel>("Frame/Desc").text = text;
		}

		private void UpdateMaterialSelections()
		{
			GameObject slots = Find("Selections");
			int count = selectionBlocks.Count;
			// Example: maxSelection 4 and one block selected gives slot 0 showing the block, slots
			// 1–3 empty with a gray grade mark, and slot 4 hidden.
			for (int i = 0; i < 5; i++)
			{
				slots.Find("Slot_{0}", i).SetActive(i < maxSelection);
				if (i >= maxSelection)
				{
					continue;
				}
				slots.Find("Slot_{0}/Empty", i).SetActive(i >= count);
				SpriteStyles.SkillBlockGradeMark_Gray(slots.Find<UISprite>("Slot_{0}/Empty/Grade", i), selectedGrade);
				slots.Find("Slot_{0}/Block", i).SetActive(i < count);
				slots.Find("Slot_{0}/RemoveIcon", i).SetActive(i < count);
				if (i < count)
				{
					slots.Find<DataHolder>("Slot_{0}/Block", i).Data = selectionBlocks[i];
				}
			}
			// The grid is repositioned because the set of visible slots may have changed.
			slots.Find<UIGrid>(string.Empty).repositionNow = true;
		}

		private void UpdateObtainableGrade()
		{
			GameObject obtainable = Find("ObtainableGrade");
			List<PlayerSkillBlockMixInfo> mixInfo = mixInfos.GetMixInfo(selectedGrade);
			foreach (PlayerSkillBlockGrade value in Enum.GetValues(typeof(PlayerSkillBlockGrade)))
			{
				obtainable.Find<EffectManager>("{0}/Effect", value).Set(isShow: false);
				if (value == selectedGrade)
				{
					// The current grade's mark lights once the selection reaches minSelection.
					if (selectionBlocks.Count >= minSelection)
					{
						SpriteStyles.SkillBlockGradeMark(obtainable.Find<UISprite>("{0}", value), value);
					}
					else
					{
						SpriteStyles.SkillBlockGradeMark_Gray(obtainable.Find<UISprite>("{0}", value), value);
					}
				}
				else if (value == selectedGrade + 1)
				{
					// The next grade lights, with its effect, only when an info's material equals
					// the selection count exactly and has upperGradeFactor. Example: infos at 3
					// (no upper) and 5 (upper) light it at 5 blocks but not at 4.
					PlayerSkillBlockMixInfo playerSkillBlockMixInfo = mixInfo.Find((PlayerSkillBlockMixInfo p) => p.material == selectionBlocks.Count);
					if (playerSkillBlockMixInfo != null)
					{
						if (playerSkillBlockMixInfo.upperGradeFactor)
						{
							SpriteStyles.SkillBlockGradeMark(obtainable.Find<UISprite>("{0}", value), value);
							obtainable.Find<EffectManager>("{0}/Effect", value).Set(isShow: true);
						}
						else
						{
							SpriteStyles.SkillBlockGradeMark_Gray(obtainable.Find<UISprite>("{0}", value), value);
						}
					}
					else
					{
						SpriteStyles.SkillBlockGradeMark_Gray(obtainable.Find<UISprite>("{0}", value), value);
					}
				}
				else
				{
					SpriteStyles.SkillBlockGradeMark_Gray(obtainable.Find<UISprite>("{0}", value), value);
				}
			}
		}

		private void SetState_Button()
		{
			// The check uses the working copy, so the Auto button turns off once every owned unit
			// of this grade is in the selection.
			List<PlayerSkillBlock> list = dicBlockDatas[selectedGrade].FindAll((PlayerSkillBlock p) => p.quantity > 0);
			Find<UIButton>("Button/AutoBtn").isEnabled = list.Count > 0;
			Find<UIButton>("Button/MixBtn").isEnabled = selectionBlocks.Count >= minSelection;
			Find<UILabel>("Button/MixBtn/Cost").text = ((promoteGuideReward != null) ? "FREE" : mixInfos.GetMixCost(selectedGrade).ToString("N0"));
		}

		private void AutoSelect()
		{
			// Starts again from the snapshot and fills greedily in list order, taking as many of
			// one type as possible before moving on. Example: maxSelection 3, A with 2 units and B
			// with 5 gives A, A, B.
			dicBlockDatas = dicBlockDatas_init.DeepClone();
			selectionBlocks.Clear();
			foreach (PlayerSkillBlock item in dicBlockDatas[selectedGrade])
			{
				for (int i = 0; i < maxSelection; i++)
				{
					if (item.quantity > 0 && selectionBlocks.Count < maxSelection)
					{
						item.quantity--;
						PlayerSkillBlock playerSkillBlock = item.DeepClone();
						playerSkillBlock.quantity = 1;
						selectionBlocks.Add(playerSkillBlock);
					}
					else
					{
						break;
					}
				}
				if (selectionBlocks.Count >= maxSelection)
				{
					break;
				}
			}
			SetInfo();
		}

		private IEnumerator PostPlayerSkillBlockMix()
		{
			try
			{
				Loading = true;
				using (HttpRequest httpRequest = HttpApi.PostPlayerSkillBlockMix(selectionBlocks))
				{
					// Polls once per frame until the request reaches a final state; on a failed
					// result nothing is changed, and finally still clears Loading.
					while (!httpRequest.State.IsFinal())
					{
						yield return null;
					}
					if (!httpRequest.ResultState.IsOK())
					{
						yield break;
					}
					PlayerSkillBlockMixRespone response = HttpApiUtils.GetResponse<PlayerSkillBlockMixRespone>(httpRequest);
					// The popup is opened while selectionBlocks still holds the mixed materials;
					// the list is cleared only afterwards.
					Valvador.UIManager.Instance.Popup<PlayerSkillBlockMixerCompletePopup>().Open(response.block, selectionBlocks);
					mixInfos.status = response.status;
					selectionBlocks.Clear();
					// The new status is turned into a fresh snapshot, and the same grade is
					// redrawn with an empty selection.
					Init();
					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private IEnumerator PostPromoteGuideTempReward()
		{
			try
			{
				Loading = true;
				using (HttpRequest httpRequest = HttpApi.PostPromoteGuideTempReward(PromoteGuideType.PLAYER_SKILL_BLOCK_MIXER))
				{
					while (!httpRequest.State.IsFinal())
					{
						yield return null;
					}
					if (!httpRequest.ResultState.IsOK())
					{
						yield break;
					}
					// With the reward set, the next SetListData starts the tutorial and the mix
					// becomes free.
					promoteGuideReward = HttpApiUtils.GetResponse<PromoteGuideReward>(httpRequest);
					mixInfos.status = promoteGuideReward.mixBlockStatus;
					Init();
					// The first tab is selected only now, after Init has built the snapshot from
					// the guide status.
					tabControl.SelectIndex = 0;
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private IEnumerator PostPromoteGuideApplyReward()
		{
			try
			{
				Loading = true;
				using (HttpRequest httpRequest = HttpApi.PostPromoteGuideApplyReward(PromoteGuideType.PLAYER_SKILL_BLOCK_MIXER, null))
				{
					while (!httpRequest.State.IsFinal())
					{
						yield return null;
					}
					if (!httpRequest.ResultState.IsOK())
					{
						yield break;
					}
					// Cleared before the refresh, so SetInfo shows the real cost and the tutorial
					// is not built again.
					promoteGuideReward = null;
					PromoteGuideApplyRespone response = HttpApiUtils.GetResponse<PromoteGuideApplyRespone>(httpRequest);
					mixInfos.status = response.status;
					selectionBlocks.Clear();
					Init();
					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private IEnumerator PostDevAddPlayerSkillBlockCount()
		{
			try
			{
				Loading = true;
				using (HttpRequest httpRequest = HttpApi.PostDevAddPlayerSkillBlockCount())
				{
					while (!httpRequest.State.IsFinal())
					{
						yield return null;
					}
					if (!httpRequest.ResultState.IsOK())
					{
						yield break;
					}
					// The response body is the new per-grade status list itself.
					mixInfos.status = HttpApiUtils.GetResponse<List<PlayerSkillBlockStatus>>(httpRequest);
					Init();
					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private void OnRender_BlockItem(GameObject go, object value)
		{
			PlayerSkillBlock block = (PlayerSkillBlock)value;
			go.GetComponent<DataHolder>().Data = block;
			// An item is marked selected when any selection entry has its block type.
			go.GetComponent<ListItem>().Selected = (selectionBlocks.FindAll((PlayerSkillBlock p) => p.type == block.type).Count > 0);
		}

		private void OnRedraw_BlockItem(GameObject go, object value)
		{
			PlayerSkillBlock block = (PlayerSkillBlock)value;
			go.GetComponent<ListItem>().Selected = (selectionBlocks.FindAll((PlayerSkillBlock p) => p.type == block.type).Count > 0);
		}

		private void OnSelectedTab(int selectedIndex)
		{
			currentTab = selectedIndex;
			// Tab index 0 maps to grade value 1, so tabs follow the grade values upward from 1.
			selectedGrade = (PlayerSkillBlockGrade)(currentTab + 1);
			if (dicBlockDatas_init != null)
			{
				// The selection is dropped and counts are restored from the snapshot, so switching
				// tabs discards picks.
				selectionBlocks.Clear();
				dicBlockDatas = dicBlockDatas_init.DeepClone();
				SetInfo();
				Find<FadeInUIWidget>("Selections").FadeIn();
			}
		}

		private void OnClick_BlockItem(DataEventSource source)
		{
			// Clicks are ignored once the selection is full.
			if (selectionBlocks.Count >= maxSelection)
			{
				return;
			}
			DataHolder dataHolder = source as DataHolder;
			PlayerSkillBlock playerSkillBlock = (PlayerSkillBlock)dataHolder.Data;
			if (playerSkillBlock != null)
			{
				PlayerSkillBlock playerSkillBlock2 = dicBlockDatas[selectedGrade].Find((PlayerSkillBlock p) => p.type == playerSkillBlock.type);
				// Availability is checked by type on the current grade's working copy; a clone
				// with quantity 1 becomes a separate selection entry.
				if (playerSkillBlock2 != null && playerSkillBlock2.quantity > 0)
				{
					playerSkillBlock2.quantity--;
					PlayerSkillBlock playerSkillBlock3 = playerSkillBlock.DeepClone();
					playerSkillBlock3.quantity = 1;
					selectionBlocks.Add(playerSkillBlock3);
					SetInfo();
				}
			}
		}

		private void OnClick_SelectionSlot(GameObject go)
		{
			if (go.GetComponent<DataHolder>().Data is PlayerSkillBlock playerSkillBlock)
			{
				PlayerSkillBlock playerSkillBlock2 = dicBlockDatas[selectedGrade].Find((PlayerSkillBlock p) => p.type == playerSkillBlock.type);
				if (playerSkillBlock2 != null)
				{
					// One unit goes back to the working copy before the slot's entry is removed.
					playerSkillBlock2.quantity++;
				}
				selectionBlocks.Remove(playerSkillBlock);
				SetInfo();
			}
		}

		public void OnClick_BackBtn()
		{
			skillView.GotoPlayersView();
		}

		private void OnClick_MixBtn()
		{
			// The cost is 0 during the guide; the gold check happens before the confirm popup
			// opens.
			int num = ((promoteGuideReward != null) ? 0 : mixInfos.GetMixCost(selectedGrade));
			if (CommonData.user.gold >= num)
			{
				CostCurrencyInfo info = new CostCurrencyInfo
				{
					title = "playerSkillBlockMixerPop_Title",
					desc = "playerSkillBlockMixerPop_Desc",
					okBtn = "MixerMain_BtnTxt_mixer",
					datas = 
					{
						new CostCurrencyData
						{
							type = CostCurrencyType.Gold,
							amount = num
						}
					}
				};
				Valvador.UIManager.Instance.Popup<CommonCostConfirmPopup>().Open(info).OnOK = delegate
				{
					// In the guide path the completion popup is shown with the guide reward right
					// away, and then the apply request is sent.
					if (promoteGuideReward != null)
					{
						Valvador.UIManager.Instance.Popup<PlayerSkillBlockMixerCompletePopup>().Open(promoteGuideReward, selectionBlocks);
						StartCoroutine(PostPromoteGuideApplyReward());
					}
					else
					{
						StartCoroutine(PostPlayerSkillBlockMix());
					}
				};
			}
			else
			{
				NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Gold);
			}
		}

		private void OnClick_AutoBtn()
		{
			AutoSelect();
		}

		private void OnClick_DevAddBlockBtn()
		{
			StartCoroutine(PostDevAddPlayerSkillBlockCount());
		}

		private IEnumerator Tutorial_BlockMixer()
		{
			// Waits until no scenario popup is active before opening its own.
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}
			Tutorial_ScenarioPopup popup = Valvador.UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			Tutorial_MentData ment = new Tutorial_MentData();
			ment.type = TutorialMentType.Type_A;
			ment.ment = "tutorial_play_scenario_block_mixer_text01";
			ment.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "NormalTalk",
				loop = false
			});
			ment.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "Idle",
				loop = true
			});
			popup.AddMent(ment);
			ment = new Tutorial_MentData();
			ment.type = TutorialMentType.Type_A;
			ment.ment = "tutorial_play_scenario_block_mixer_text02";
			ment.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "NormalTalk",
				loop = false
			});
			ment.naviDatas.Add(new Tutorial_SpineData
			{
				ani_name = "Idle",
				loop = true
			});
			popup.AddMent(ment);
			for (int index = 0; index < promoteBlockIndex.Count; index++)
			{
				if (index < maxSelection)
				{
					popup.AddTouch(Find<DataGridPanel>("{0}/Scroll/Data", selectedGrade).GetChild(promoteBlockIndex[index]).GetComponent<BoxCollider>());
				}
				if (index == minSelection - 1)
				{
					ment = new Tutorial_MentData();
					ment.type = TutorialMentType.Type_A;
					ment.ment = "tutorial_play_scenario_block_mixer_text03";
					ment.naviDatas.Add(new Tutorial_SpineData
					{
						ani_name = "NormalTalk",
						loop = false
					});
					ment.naviDatas.Add(new Tutorial_SpineData
					{
						ani_name = "Idle",
						loop = true
					});
					popup.AddMent(ment);
					ment = new Tutorial_MentData();
					ment.type = TutorialMentType.Type_A;
					ment.ment = "tutorial_play_scenario_block_mixer_text04";
					ment.naviDatas.Add(new Tutorial_SpineData
					{
						ani_name = "NormalTalk",
						loop = false
					});
					ment.naviDatas.Add(new Tutorial_SpineData
					{
						ani_name = "Idle",
						loop = true
					});
					popup.AddMent(ment);
					ment = new Tutorial_MentData();
					ment.type = TutorialMentType.Type_A;
					ment.ment = "tutorial_play_scenario_block_mixer_text05";
					ment.naviDatas.Add(new Tutorial_SpineData
					{
						ani_name = "NormalTalk",
						loop = false
					});
					ment.naviDatas.Add(new Tutorial_SpineData
					{
						ani_name = "Idle",
						loop = true
					});
					popup.AddMent(ment);
					ment = new Tutorial_MentData();
					ment.type = TutorialMentType.Type_A;
					ment.ment = "tutorial_play_scenario_block_mixer_text06";
					ment.naviDatas.Add(new Tutorial_SpineData
					{
						ani_name = "NormalTalk",
						loop = false
					});
					ment.naviDatas.Add(new Tutorial_SpineData
					{
						ani_name = "Idle",
						loop = true
					});
					popup.AddMent(ment);
				}
			}
			popup.AddTouch(Find<BoxCollider>("Button/MixBtn"));
			popup.AddEnd();
		}
	}
}
