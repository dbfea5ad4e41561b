/*
 * Drives a skill-block editing page. On one side is an inventory of blocks grouped by grade tab;
 * on the other is a 16-cell grid (coordinates 0 to 3 on each axis) where four-cell blocks are
 * placed, selected and dragged. Show takes the player, skill and block counts and snapshots the
 * skill, and Init_BlockItems turns the counts into per-grade lists. Edits change the live skill
 * and lists, while skill_init and dicBlockDatas_init hold the last committed state for Reset and
 * change detection. Saving posts the layout, waits for bSyncPlayer from OnSyncPlayers, then
 * rebuilds everything. While skillView.promoteGuideReward is set, a guided flow forces the silver
 * tab, dims the inventory and chains three tutorial coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;
using RuntimeUILibrary;

//스킬 블럭 장착/편집 페이지
namespace BRIDEREN
{
    /// <summary>
    /// Keeps one live copy and one committed copy of both the skill layout and the inventory
    /// counts. Every button either mutates the live copies, restores them from the committed ones,
    /// or replaces both after a server round trip.
    /// </summary>
    public class PlayerSkillView_BlockEdit : UILayer
    {
        /// <summary>
        /// Its promoteGuideReward switches many handlers into the guided flow, and its
        /// GotoDetailView leaves the page.
        /// </summary>
        [SerializeField]
        private PlayerSkillView skillView;  //부모 클래스
        private int currentTab;
        private TabButtonController tabControl; //탭 클래스
        private Player player;
        /// <summary>
        /// Deep copy of the player taken just before a save request. CheckPlayerMaxLevelLimit
        /// compares against its maxLevelBuffs, and closing the resulting popup clears it.
        /// </summary>
        private Player beforePlayer;
        private PlayerSkill skill;
        /// <summary>
        /// Last committed skill. Init and Reset clone it back into skill, IsSave diffs against it,
        /// and the Current gauge is drawn from it.
        /// </summary>
        private PlayerSkill skill_init;
        /// <summary>
        /// Per-grade block counts as last received. A null list or a missing grade yields zero
        /// quantities in Init_BlockItems.
        /// </summary>
        private List<PlayerSkillBlockStatus> status;
        private Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>> dicBlockDatas;   //등급별(key) 블럭 정보
        /// <summary>
        /// Inventory counts at the last commit, which OnClick_ResetBtn restores so blocks spent on
        /// unsaved placements come back.
        /// </summary>
        private Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>> dicBlockDatas_init;
        private EditorState editorState;
        /// <summary>
        /// Default four-cell position per block type, read from JSON once and reused as the
        /// starting point for every new placement.
        /// </summary>
        private List<PlayerSkillBlockSlot> default_BlockSites;
        /// <summary>
        /// Block currently being placed or moved. It must be non-null for drag, Remove and
        /// replace-on-click to act, and it is cleared on save, reset and Init.
        /// </summary>
        private PlayerSkillBlockSlot selectedSlot;
        /// <summary>
        /// Minimum drag delta on an axis, per drag event, before GetMoveDirection counts movement
        /// on that axis.
        /// </summary>
        [SerializeField]
        private float checkDelta = 5f;  //허용범위
        private bool bMove;  //조각 이동여부판단
        /// <summary>
        /// Seconds MoveBlock keeps bMove set, limiting dragging to one grid step per interval.
        /// </summary>
        [SerializeField]
        private float moveDelay = 0.1f; //지연시간
        private PlayerSkillBlockGrade selectedGrade = PlayerSkillBlockGrade.BRONZE; //기본값 정의
        /// <summary>
        /// Handshake flag. The post coroutines clear it before a request and wait for OnSyncPlayers
        /// to set it.
        /// </summary>
        private bool bSyncPlayer;
        private bool tutorialProcess;    //튜토리얼 여부
        /// <summary>
        /// True until the first inventory click in the guided flow, so the step-2 dialogue is
        /// queued only once.
        /// </summary>
        private bool bFristBlockItemClick = true;
        /// <summary>
        /// First rendered inventory item with stock during the guided flow. It serves as the
        /// tutorial touch target, and its data decides the save path.
        /// </summary>
        private GameObject promoteGuideBlockItem;
        /// <summary>
        /// Set while the layer is enabled so the static IsProcessTutorial can read tutorialProcess
        /// without a reference.
        /// </summary>
        private static PlayerSkillView_BlockEdit activeInstance = null;

        //에디트 상태 값
        private enum EditorState
        {
            /// <summary>
            /// None is plain viewing; Equip is entered by clicking an inventory item and Edit by
            /// the Edit button. Only the other two states accept grid press and drag.
            /// </summary>
            None = 0,
            Equip,
            Edit,
        }

        #region UILayer override

        public override UILayerTypes LayerType
        {
            get { return UILayerTypes.Default; }
        }

        /// <summary>
        /// Entry point. It stores the inputs, snapshots the skill, builds the inventory, then
        /// selects a tab. OnSelectedTab maps the index back with +1, so BRONZE becomes index 0
        /// unless the guided flow forces SILVER.
        /// </summary>
        public void Show(Player player, PlayerSkill skill, List<PlayerSkillBlockStatus> status)
        {
            this.player = player;
            beforePlayer = null;
            this.skill = skill;
            // Deep clone, so later edits to skill leave the baseline untouched.
            skill_init = ObjectCopy.DeepClone<PlayerSkill>(skill);
            this.status = status;
            selectedGrade = PlayerSkillBlockGrade.BRONZE;
            tutorialProcess = false;

            ShowLayer();
            Init_BlockItems();

            if (skillView.promoteGuideReward != null)
                selectedGrade = PlayerSkillBlockGrade.SILVER;
            tabControl.SelectIndex = (int)(selectedGrade) - 1;
        }

        /// <summary>
        /// One-time wiring of scroll panels, editor buttons and grid cells.
        /// </summary>
        protected override void OnFirstShow()
        {
            tabControl = Find<TabButtonController>("BlockItems/TabBtn");
            tabControl.onSelected = OnSelectedTab;

            foreach (PlayerSkillBlockGrade grade in Enum.GetValues(typeof(PlayerSkillBlockGrade)))
            {
                // The grade enum value fills the {0} in the path, so each grade needs a matching
                // child object under BlockItems.
                Find<DataScrollPanel>("BlockItems/{0}/List/Scroll/Data", grade).RenderItem = OnRender_BlockItem;
                Find<DataScrollPanel>("BlockItems/{0}/List/Scroll/Data", grade).AddChildEventListener(new DataEvents()
                {
                    OnClick = OnClick_BlockItem
                });
            }

            // Editor                
            EventDelegate.Add(Find<UIButton>("BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("Editor/Buttons/EditModeBtn").onClick, OnClick_EditModeBtn);
            EventDelegate.Add(Find<UIButton>("Editor/Buttons/SaveBtn").onClick, OnClick_SaveBtn);
            EventDelegate.Add(Find<UIButton>("Editor/Buttons/ResetBtn").onClick, OnClick_ResetBtn);
            EventDelegate.Add(Find<UIButton>("Editor/Buttons/RemoveBtn").onClick, OnClick_RemoveBtn);
            EventDelegate.Add(Find<UIButton>("Editor/Buttons/ExitBtn").onClick, OnClick_ExitBtn);

            EventDelegate.Add(Find<UIButton>("Editor/Buttons/DevAddBlockBtn").onClick, OnClick_DevAddBlockBtn);

            // Keeps drags that start on these buttons from being treated as clicks.
            Find<UICustomButton>("Editor/Buttons/EditModeBtn").IgnoreDragging = true;
            Find<UICustomButton>("Editor/Buttons/SaveBtn").IgnoreDragging = true;
            Find<UICustomButton>("Editor/Buttons/ResetBtn").IgnoreDragging = true;
            Find<UICustomButton>("Editor/Buttons/RemoveBtn").IgnoreDragging = true;

            // Grid cells are named by their index 0 to 15, and OnPress_Block parses that name back
            // into an index.
            for (int i = 0; i < 16; i++)
            {
                UIEventListener.Get(Find("Editor/SkillBlocks/Grid/{0}", i)).onPress = OnPress_Block;
                UIEventListener.Get(Find("Editor/SkillBlocks/Grid/{0}", i)).onDrag = OnDrag_Block;
            }

            // The dev button is shown only when the UI manager allows test buttons.
            Find("Editor/Buttons/DevAddBlockBtn").SetActive(NPBUIManager.Instance.IsShowTestBtn(true));
        }

        #endregion

        #region Unity

        protected override void OnEnableLayer()
        {
            activeInstance = this;
        }

        /// <summary>
        /// Turns off both save effects so a finished save animation is not still showing the next
        /// time the page opens.
        /// </summary>
        protected override void OnDisableLayer()
        {
            activeInstance = null;
            Find<EffectManager>("Editor/SkillBlocks/SaveEffect").Set(false);
            Find<EffectManager>("Editor/SkillBlocks/SaveAndLevelupEffect").Set(false);
        }

        #endregion

        #region Data/Info

        //초기화
        private void Init()
        {
            // Drops all unsaved edits: state and selection are reset, counts are rebuilt from
            // status, and the skill is re-cloned from skill_init.
            editorState = EditorState.None;
            selectedSlot = null;

            Init_BlockItems();
            skill = ObjectCopy.DeepClone<PlayerSkill>(skill_init);
        }

        //스킬 블럭 인벤토리 정보
        private void Init_BlockItems()
        {
            // Builds one list per grade holding one entry for every block type, quantities taken
            // from status. For example, if silver status reports 2 of some type, that entry gets
            // quantity 2, and types with no status get 0.
            List<PlayerSkillBlock> lsBlock = null;
            PlayerSkillBlockStatus blockStatus = null;
            dicBlockDatas = new Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>>();
            foreach (PlayerSkillBlockGrade grade in Enum.GetValues(typeof(PlayerSkillBlockGrade)))
            {
                lsBlock = new List<PlayerSkillBlock>();
                blockStatus = (status != null) ? status.Find(p => p.grade == grade) : null;
                foreach (PlayerSkillBlockType type in Enum.GetValues(typeof(PlayerSkillBlockType)))
                {
                    PlayerSkillBlock block = new PlayerSkillBlock();
                    block.type = type;
                    block.grade = grade;
                    block.quantity = (blockStatus != null) ? blockStatus.GetBlockCount(type) : 0;
                    lsBlock.Add(block);
                }
                dicBlockDatas.Add(grade, lsBlock);
            }
            // The inventory snapshot is re-taken on every rebuild, so Reset returns to the most
            // recent server counts. The JSON load of default sites happens only the first time,
            // while the list is still null.
            dicBlockDatas_init = ObjectCopy.DeepClone<Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>>>(dicBlockDatas);

            //스킬 포지션
            if (default_BlockSites == null)
                SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadJson<List<PlayerSkillBlockSlot>>("TextAsset/GameData/DefaultBlockSlotSite", out default_BlockSites);
        }

        //정보 설정
        private void SetInfo()
        {
            // Redraws the editor panel first and then rebinds every grade's inventory list.
            SetInfo_Editor();
            SetInfo_BlockItems();
        }

        //스킬 정보
        private void SetInfo_Editor()
        {
            GameObject root = Find("Editor");

            // If the skill code has no property entry, nothing on the panel, including the button
            // states from UpdateState_Editor, is refreshed.
            var prop = CommonData.gameData.GetPlayerSkillProperty(skill.code);
            if (prop != null)
            {
                // Max-level skills get the alternate frame and a green level label.
                UIUtils.Find<UISprite>(root, "FrameBG").spriteName = (skill.IsMaxLevel) ? "glass_box_C" : "glass_box_B";
                UIUtils.Find<UILabel>(root, "Name").text = prop.Name;
                UIUtils.Find<UILabel>(root, "Name/Shadow").text = prop.Name;
                UIUtils.Find<UILabel>(root, "Desc").text = prop.Desc;
                UIUtils.Find<UILabel>(root, "Level/Label").text = string.Format("Lv.{0}", skill.level);
                UIUtils.Find<UILabel>(root, "Level/Label").color = (skill.IsMaxLevel) ? new Color32(0x60, 0xff, 0x00, 0xff) : new Color32(0xff, 0xff, 0xff, 0xff);
                UIUtils.Find<UILabel>(root, "SkillEffectValue").text = prop.GetDescType(skill.level);
                UIUtils.Find<UILabel>(root, "FullEquipValue").text = (skill.IsFullEquip) ? prop.FullEquipAbility : string.Empty;
                UIUtils.Find(root, "Bonus_Off/Bonus_On").SetActive(skill.IsFullEquip);

                // Button and gauge states depend on editorState and the pending layout, so they
                // are refreshed on each full redraw.
                UpdateState_Editor();
            }
        }

        //스킬 정보(상태)
        private void UpdateState_Editor()
        {
            GameObject root = Find("Editor");
            // Gauge values are percentages, scaled to 0 to 1 for the progress bars; for example,
            // 45 becomes 0.45.
            float gaugeRatio = skill_init.CalculateSkillLevelGauge() / 100f;

            UIUtils.Find<DataHolder>(root, "SkillBlocks").Data = skill;
            UIUtils.Find<UIProgressBar>(root, "Progress/Current").value = gaugeRatio;
            // The Added bar previews the edited layout's gauge only when skill.IsBlockBatchSave
            // accepts the layout; otherwise it matches the committed bar.
            UIUtils.Find<UIProgressBar>(root, "Progress/Added").value = (skill.IsBlockBatchSave()) ? (skill.CalculateSkillLevelGauge() / 100f) : gaugeRatio;

            UIUtils.Find(root, "EditModeCursor").SetActive(editorState != EditorState.None);
            // The inventory is dimmed in Edit mode, and in Equip mode during the guided flow, so
            // it cannot be clicked while blocks are arranged.
            Find("BlockItems/Dim").SetActive(editorState == EditorState.Edit || (editorState == EditorState.Equip && skillView.promoteGuideReward != null));
            // Edit mode is offered only when at least one block is placed.
            UIUtils.Find<UIButton>(root, "Buttons/EditModeBtn").isEnabled = (skill.blocks != null && skill.blocks.Count > 0);
            // Save and Reset need both a real difference from the baseline and a layout that
            // IsBlockBatchSave accepts.
            UIUtils.Find<UIButton>(root, "Buttons/SaveBtn").isEnabled = (IsSave() && skill.IsBlockBatchSave());
            UIUtils.Find<UIButton>(root, "Buttons/ResetBtn").isEnabled = (IsSave() && skill.IsBlockBatchSave());
            UIUtils.Find<UIButton>(root, "Buttons/RemoveBtn").isEnabled = (selectedSlot != null);
            // Exit is disabled during the guided flow so the tutorial cannot be left half done.
            UIUtils.Find<UIButton>(root, "Buttons/ExitBtn").isEnabled = (skillView.promoteGuideReward == null);
            // EditMode shows only in None; Save and Exit show in both edit states; Reset and
            // Remove show only in Edit.
            UIUtils.Find(root, "Buttons/EditModeBtn").SetActive(editorState == EditorState.None);
            UIUtils.Find(root, "Buttons/SaveBtn").SetActive(editorState != EditorState.None);
            UIUtils.Find(root, "Buttons/ResetBtn").SetActive(editorState == EditorState.Edit);
            UIUtils.Find(root, "Buttons/RemoveBtn").SetActive(editorState == EditorState.Edit);
            UIUtils.Find(root, "Buttons/ExitBtn").SetActive(editorState != EditorState.None);
        }

        //저장할 정보가 있는지
        private bool IsSave()
        {
            // Reports pending changes. A baseline with no block list counts as changed, as does a
            // different block count. Otherwise each block's four sites are compared by
            // BlockRenderIndex, in list order.
            if (skill_init.blocks == null)
                return true;

            if (skill.blocks.Count != skill_init.blocks.Count)
                return true;

            for (int i = 0; i < skill.blocks.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (skill.blocks[i].site[j].BlockRenderIndex != skill_init.blocks[i].site[j].BlockRenderIndex)
                        return true;
                }
            }
            return false;
        }

        //블럭 정보
        private void SetInfo_BlockItems()
        {
            // Rebinding the data makes every grade list redraw with the current quantities.
            foreach (PlayerSkillBlockGrade grade in Enum.GetValues(typeof(PlayerSkillBlockGrade)))
                Find<DataHolder>("BlockItems/{0}/List/Scroll/Data", grade).Data = dicBlockDatas[grade];
        }

        //스킬 장착
        private void AddSkillBlock(PlayerSkillBlock block)
        {
            // Clicking a new item while a block is selected replaces that block. It is removed
            // from the layout and one unit of its type is refunded in the current grade's list.
            if (selectedSlot != null)
            {
                skill.blocks.Remove(selectedSlot);

                // The lookup goes through selectedGrade, the visible tab, rather than the removed
                // slot's own grade.
                var delSlotBlock = dicBlockDatas[selectedGrade].Find(p => p.type == selectedSlot.type);
                if (delSlotBlock != null)
                    delSlotBlock.quantity++;
            }

            // A null slot means the type has no default site; in that case nothing is placed or
            // spent.
            PlayerSkillBlockSlot slot = Calculate_BlockSlotSite(block.type);
            if (slot != null)
            {
                slot.grade = block.grade;
                slot.type = block.type;
                slot.Selected = true;

                //포지션이 없을경우
                if (slot.site == null)
                {
                    // No free spot was found. The block falls back to its default position,
                    // overlapping others, and a toast is shown.
                    var pos = default_BlockSites.Find(p => p.type == block.type);
                    slot.site = ObjectCopy.DeepClone<List<PlayerSkillBlockSite>>(pos.site);
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("playerSkill_Toast_OutOfSlot");
                }

                // The new block becomes the selection so it can be dragged straight away.
                selectedSlot = slot;

                if (skill.blocks == null)
                    skill.blocks = new List<PlayerSkillBlockSlot>();

                skill.blocks.Add(slot);
                // The layout has just changed, so its overlap check runs again.
                skill.CheckDuplicationBlocks();

                var block_ = dicBlockDatas[selectedGrade].Find(p => p.type == block.type);
                // Stock is spent only while quantity is positive, and the list is rebound only
                // then.
                if (block_ != null && block_.quantity > 0)
                {
                    block_.quantity--;
                    SetInfo_BlockItems();
                }
                UpdateState_Editor();
            }
        }

        #endregion

        #region Operator

        //스킬 슬롯 계산
        private PlayerSkillBlockSlot Calculate_BlockSlotSite(PlayerSkillBlockType type)
        {
            // Finds a free spot for a type. It starts at the default site, then shifts right one
            // column at a time while every x stays under 3, then tries each lower row again from
            // the default columns. If every spot overlaps, site is set to null.
            PlayerSkillBlockSlot def = default_BlockSites.Find(p => p.type == type);
            if (def != null)
            {
                // Cloned so shifting never alters the shared default sites.
                PlayerSkillBlockSlot slot = ObjectCopy.DeepClone<PlayerSkillBlockSlot>(def);
                if (skill.IsBlockSlotDuplication(slot) == false)
                    return slot;
                else
                {
                    // Rows already tried below the default. Each new row restarts from a fresh
                    // clone shifted down by this amount.
                    int addY = 0;
                    bool isDup = true;

                    while (isDup)
                    {
                        //이동
                        if (slot.site[0].x < 3 &&
                            slot.site[1].x < 3 &&
                            slot.site[2].x < 3 &&
                            slot.site[3].x < 3
                            )
                        {
                            // For example, a block spanning columns 0 to 1 is tested at columns 1
                            // to 2, then 2 to 3, before the row changes.
                            slot.site.ForEach(p => p.x++);
                            isDup = skill.IsBlockSlotDuplication(slot);
                        }
                        //찾을곳이 없을경우
                        else if (slot.site[0].y < 3 &&
                            slot.site[1].y < 3 &&
                            slot.site[2].y < 3 &&
                            slot.site[3].y < 3
                            )
                        {
                            // Reached once some site sits at column 3; the search moves down one
                            // more row.
                            addY++;

                            slot = ObjectCopy.DeepClone<PlayerSkillBlockSlot>(def);
                            slot.site.ForEach(p => p.y += addY);
                            isDup = skill.IsBlockSlotDuplication(slot);
                        }
                        //다찾음
                        else
                        {
                            // Both axes are at their limit, so no free spot exists. A null site
                            // tells AddSkillBlock to fall back.
                            slot.site = null;
                            isDup = false;
                        }
                    }
                }
                return slot;
            }
            return null;
        }

        //블럭 이동 계산
        private MoveDirection? GetMoveDirection(Vector2 delta)
        {
            // Each axis counts only when its magnitude reaches checkDelta, so with 5 a delta of
            // (6, -2) gives Right, (-7, 8) gives UpLeft, and (3, 3) gives null.
            MoveDirection? result = null;
            if (Mathf.Abs(delta.x) >= checkDelta)
            {
                if (delta.x > 0)
                    result = MoveDirection.Right;
                else if (delta.x < 0)
                    result = MoveDirection.Left;
            }

            if (Mathf.Abs(delta.y) >= checkDelta)
            {
                if (delta.y > 0)
                {
                    // Positive y means Up. If x already gave Right, the else branch turns it into
                    // UpRight.
                    if (result == null)
                        result = MoveDirection.Up;
                    else if (result == MoveDirection.Left)
                        result = MoveDirection.UpLeft;
                    else
                        result = MoveDirection.UpRight;
                }
                else if (delta.y < 0)
                {
                    if (result == null)
                        result = MoveDirection.Down;
                    else if (result == MoveDirection.Left)
                        result = MoveDirection.DownLeft;
                    else
                        result = MoveDirection.DownRight;
                }
            }
            return result;
        }

        #endregion

        #region Message

        //블럭 이동
        private IEnumerator MoveBlock(MoveDirection dir)
        {
            // Moves the selected block one cell as a whole, keeping its shape. Each axis is
            // checked on its own, so a diagonal move against an edge still moves along the free
            // axis.
            bMove = true;
            List<PlayerSkillBlockSite> sites = selectedSlot.site;
            switch (dir)
            {
                // Grid y grows downward, so Up decrements y; y = 0 is the top row.
                case MoveDirection.Up:
                    if (sites[0].y > 0 && sites[1].y > 0 && sites[2].y > 0 && sites[3].y > 0)
                        sites.ForEach(p => p.y--);
                    break;

                case MoveDirection.UpLeft:
                    if (sites[0].x > 0 && sites[1].x > 0 && sites[2].x > 0 && sites[3].x > 0)
                        sites.ForEach(p => p.x--);
                    if (sites[0].y > 0 && sites[1].y > 0 && sites[2].y > 0 && sites[3].y > 0)
                        sites.ForEach(p => p.y--);
                    break;

                case MoveDirection.UpRight:
                    if (sites[0].x < 3 &&
                        sites[1].x < 3 &&
                        sites[2].x < 3 &&
                        sites[3].x < 3
                    )
                        sites.ForEach(p => p.x++);

                    if (sites[0].y > 0 && sites[1].y > 0 && sites[2].y > 0 && sites[3].y > 0)
                        sites.ForEach(p => p.y--);
                    break;

                case MoveDirection.Down:
                    if (sites[0].y < 3 &&
                        sites[1].y < 3 &&
                        sites[2].y < 3 &&
                        sites[3].y < 3
                    )
                        sites.ForEach(p => p.y++);
                    break;

                case MoveDirection.DownLeft:
                    if (sites[0].x > 0 && sites[1].x > 0 && sites[2].x > 0 && sites[3].x > 0)
                        sites.ForEach(p => p.x--);

                    if (sites[0].y < 3 &&
                        sites[1].y < 3 &&
                        sites[2].y < 3 &&
                        sites[3].y < 3
                    )
                        sites.ForEach(p => p.y++);
                    break;

                case MoveDirection.DownRight:
                    if (sites[0].x < 3 &&
                        sites[1].x < 3 &&
                        sites[2].x < 3 &&
                        sites[3].x < 3
                    )
                        sites.ForEach(p => p.x++);

                    if (sites[0].y < 3 &&
                        sites[1].y < 3 &&
                        sites[2].y < 3 &&
                        sites[3].y < 3
                    )
                        sites.ForEach(p => p.y++);
                    break;

                case MoveDirection.Left:
                    if (sites[0].x > 0 && sites[1].x > 0 && sites[2].x > 0 && sites[3].x > 0)
                        sites.ForEach(p => p.x--);
                    break;

                case MoveDirection.Right:
                    if (sites[0].x < 3 &&
                        sites[1].x < 3 &&
                        sites[2].x < 3 &&
                        sites[3].x < 3
                    )
                        sites.ForEach(p => p.x++);
                    break;
            }

            // After the move, overlaps are checked again, the panel is redrawn and a drag sound
            // plays. bMove then stays set for moveDelay seconds to throttle drag events.
            skill.CheckDuplicationBlocks();
            UpdateState_Editor();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INVEN_PLAYER_SKILL_BLOCK_DRAG");
            yield return new WaitForSeconds(moveDelay);
            bMove = false;
        }

        //저장
        private void Save()
        {
            // Commits the current layout without a server call, but only when IsBlockBatchSave
            // accepts it; otherwise a toast is shown and nothing changes.
            if (skill.IsBlockBatchSave() == false)
            {
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("playerSkill_Toast_OutOfSlot");
                return;
            }

            // 저장
            skill.Save();
            // Both snapshots are re-taken after skill.Save, so Reset returns to this layout and
            // IsSave reports no changes.
            skill_init = ObjectCopy.DeepClone<PlayerSkill>(skill);
            dicBlockDatas_init = ObjectCopy.DeepClone<Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>>>(dicBlockDatas);
            selectedSlot = null;            
            UpdateState_Editor();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INVEN_PLAYER_SKILL_EQUIP");
        }

        //최대 레벨 변경 체크
        private void CheckPlayerMaxLevelLimit()
        {
            // Needs beforePlayer from PostPlayerSkillBlockSave. It opens the popup only when the
            // saved skills extend the max level compared with the old buffs.
            if (player.IsExtendMaxLevel_FromSkill(beforePlayer.maxLevelBuffs))
            {
                var maxLevelPop = UIManager.Instance.Popup<PlayerMaxLevelLimitUpPopup>().Open(beforePlayer);
                maxLevelPop.OnClose = (p) => 
                {
                    beforePlayer = null;
                };
            }
        }

        //튜토리얼 진행 여부
        public static bool IsProcessTutorial()
        {
            // False whenever the page is not enabled.
            if (activeInstance != null)
                return activeInstance.tutorialProcess;
            return false;
        }

        //스킬 슬롯 저장
        private IEnumerator PostPlayerSkillBlockSave()
        {
            try
            {
                // Loading is set inside try so the finally clears it on every exit, including the
                // early yield break on a failed request.
                Loading = true;

                // Kept to detect a level-up after the refreshed data arrives.
                int beforeSkillLevel = skill.level;
                beforePlayer = ObjectCopy.DeepClone<Player>(player);
                bSyncPlayer = false;

                using (HttpRequest req = HttpApi.PostPlayerSkillBlockSave(player.id,
                    skill.id, skill.blocks))
                {
                    while (!req.State.IsFinal()) yield return null;
                    // On failure the coroutine ends with all local edits still in place.
                    if (!req.ResultState.IsOK()) yield break;

                    status = HttpApiUtils.GetResponse<List<PlayerSkillBlockStatus>>(req);
                    // The response gives only block counts. The refreshed player and skill arrive
                    // through OnSyncPlayers, which sets bSyncPlayer.
                    yield return new WaitUntil(() => bSyncPlayer);

                    // Init clones the refreshed skill_init into skill, so the panel shows the
                    // server's result.
                    Init();
                    SetInfo();
                    CheckPlayerMaxLevelLimit();

                    // For example, level 3 before and 4 after plays the level-up sound and effect;
                    // an equal level plays the plain save ones.
                    if (beforeSkillLevel < skill_init.level)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("CARD_SKILL_LEVELUP");
                        Find<EffectManager>("Editor/SkillBlocks/SaveAndLevelupEffect").Set(true);
                    }
                    else
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INVEN_PLAYER_SKILL_EQUIP");
                        Find<EffectManager>("Editor/SkillBlocks/SaveEffect").Set(true);
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        //(블럭 보상) 블럭 장착
        private IEnumerator PostPromoteGuideApplyReward()
        {
            try
            {
                Loading = true;
                bSyncPlayer = false;

                // Sends the guided layout as the reward claim for the player-skill guide.
                using (HttpRequest req = HttpApi.PostPromoteGuideApplyReward(PromoteGuideType.PLAYER_SKILL, skill.blocks))
                {
                    while (!req.State.IsFinal()) yield return null;
                    if (!req.ResultState.IsOK()) yield break;
                    // OnSyncPlayers skips its refresh while the guide is active, so player and
                    // skill_init are taken from this response instead.
                    yield return new WaitUntil(() => bSyncPlayer);

                    // Cleared only after the sync, which takes the page out of guided mode for all
                    // later handlers.
                    skillView.promoteGuideReward = null;

                    // 결과
                    PromoteGuideApplyRespone respone = HttpApiUtils.GetResponse<PromoteGuideApplyRespone>(req);
                    player = CommonData.FindPlayer(respone.player.id);
                    status = respone.status;
                    // The baseline comes from the first skill of the returned player.
                    skill_init = ObjectCopy.DeepClone<PlayerSkill>(player.skills[0]);

                    Init();
                    SetInfo();
                    Find<EffectManager>("Editor/SkillBlocks/SaveEffect").Set(true);
                    // Chains into the final tutorial step.
                    StartCoroutine(Tutorial_BlockSave());
                }
            }
            finally
            {
                Loading = false;
            }
        }        

        //테스트용 Add
        private IEnumerator PostDevAddPlayerSkillBlockCount()
        {
            try
            {
                Loading = true;

                // Dev-only request that adds block stock; the new counts replace status.
                using (HttpRequest req = HttpApi.PostDevAddPlayerSkillBlockCount())
                {
                    while (!req.State.IsFinal()) yield return null;
                    if (!req.ResultState.IsOK()) yield break;

                    // 결과
                    status = HttpApiUtils.GetResponse<List<PlayerSkillBlockStatus>>(req);
                    // Rebuilding also discards any unsaved layout edits.
                    Init();
                    SetInfo();
                }
            }
            finally
            {
                Loading = false;
            }
        }        

        // 강화가이드 중에는 갱신을 위해 메세지 동기화
        private void OnSyncPlayers()
        {
            // Outside the guide it reloads the player and re-clones this skill's baseline by id.
            // In both cases it raises the flag the post coroutines wait on.
            if (skillView.promoteGuideReward == null)
            {
                player = CommonData.FindPlayer(player.id);
                skill_init = ObjectCopy.DeepClone<PlayerSkill>(player.skills.Find(p => p.id == skill_init.id));
            }
            bSyncPlayer = true;
        }
        #endregion

        #region Button Event

        //조각 초기화
        private void OnRender_BlockItem(GameObject go, object value)
        {
            PlayerSkillBlock block = (PlayerSkillBlock)value;
            go.GetComponent<DataHolder>().Data = block;
            go.GetComponent<ListItem>().Selected = (selectedSlot != null && selectedSlot.type == block.type);
            // During the guide, the first rendered item with stock is kept as the tutorial target;
            // later renders do not replace it.
            if (skillView.promoteGuideReward != null && promoteGuideBlockItem == null && block.quantity > 0)
                promoteGuideBlockItem = go;
        }

        //조각 리드로우
        private void OnRedraw_BlockItem(GameObject go, object value)
        {
            // Refreshes only the selection highlight, for use after a reset.
            PlayerSkillBlock block = (PlayerSkillBlock)value;
            go.GetComponent<ListItem>().Selected = (selectedSlot != null && selectedSlot.type == block.type);
        }

        //탭 전환
        private void OnSelectedTab(int selectedIndex)
        {
            currentTab = selectedIndex;
            // Tab index i maps to grade i + 1, matching the -1 in Show.
            selectedGrade = (PlayerSkillBlockGrade)(currentTab + 1);

            // Switching tabs discards unsaved edits.
            Init();
            SetInfo();

            // The guide forces the silver grade whichever tab was picked.
            if (skillView.promoteGuideReward != null)
            {
                selectedGrade = PlayerSkillBlockGrade.SILVER;
                // Index of the first silver item with stock, or -1 if none has any, which is then
                // scrolled into view.
                int targetIdx = dicBlockDatas[selectedGrade].FindIndex(p => p.quantity > 0);
                Find<DataScrollPanel>("BlockItems/{0}/List/Scroll/Data", selectedGrade).EnsureItemVisible(targetIdx);
                StartCoroutine(Tutorial_BlockEquip(true));
            }
        }

        //조각 버튼
        private void OnClick_BlockItem(DataEventSource source)
        {
            // Outside edit mode, a fully equipped skill refuses new blocks.
            if (editorState == EditorState.None && skill.IsFullEquip)
            {
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("playerSkill_Toast_OutOfSlot");
                return;
            }
            // The state switches to Equip before the stock checks, so a click on an empty item
            // still changes it.
            editorState = EditorState.Equip;

            DataHolder holder = source as DataHolder;
            PlayerSkillBlock block = (PlayerSkillBlock)holder.Data;
            if (block.quantity <= 0) return;
            // Clicking the type already selected does nothing, so it does not replace itself.
            if (selectedSlot != null && selectedSlot.type == block.type) return;

            AddSkillBlock(block);
            if (skillView.promoteGuideReward != null)
            {
                // The step-2 dialogue is passed only on the first click; later clicks show only
                // the toast and end.
                StartCoroutine(Tutorial_BlockEditor(bFristBlockItemClick));
                if (bFristBlockItemClick)
                    bFristBlockItemClick = false;
            }
        }
       
        public void OnClick_BackBtn()
        {
            // Ignored during the guided flow.
            if (skillView.promoteGuideReward == null)
                skillView.GotoDetailView(player);
        }

        //수정 버튼
        private void OnClick_EditModeBtn()
        {
            // SetInfo_Editor redraws the panel, which shows Edit's buttons and dims the inventory.
            editorState = EditorState.Edit;
            SetInfo_Editor();
        }

        //저장 버튼
        private void OnClick_SaveBtn()
        {
            // Nothing happens until the player confirms the popup.
            var message = UIManager.Instance.Popup<MessagePopup>().Open("playerSkillSlotSavePop_Desc", PopupResults.OK | PopupResults.Cancel, "playerSkillSlotSavePop_Title", "playerSkillSlotSavePop_Title");
            message.OnOK = (p) =>
            {
                editorState = EditorState.None;

                // Normal saves go to the server. The guided flow claims the reward once the
                // tracked item's stock reaches 0. Until then it commits locally and replays step 1
                // without dialogue so the next block can be placed.
                if (skillView.promoteGuideReward == null)
                    StartCoroutine(PostPlayerSkillBlockSave());
                else
                {
                    PlayerSkillBlock block = (PlayerSkillBlock)promoteGuideBlockItem.GetComponent<DataHolder>().Data;
                    if (block.quantity == 0)
                        StartCoroutine(PostPromoteGuideApplyReward());
                    else
                    {
                        Save();
                        StartCoroutine(Tutorial_BlockEquip(false));
                    }
                }
            };
        }

        //되돌리기 버튼
        private void OnClick_ResetBtn()
        {
            // Restores both the layout and the inventory counts from the committed copies, keeping
            // the current editor state.
            selectedSlot = null;
            skill = ObjectCopy.DeepClone<PlayerSkill>(skill_init);
            dicBlockDatas = ObjectCopy.DeepClone<Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>>>(dicBlockDatas_init);
            SetInfo_BlockItems();
            SetInfo_Editor();
            // Only the visible grade's list is redrawn, to clear its selection highlight.
            Find<DataScrollPanel>("BlockItems/{0}/List/Scroll/Data", selectedGrade).Redraw(OnRedraw_BlockItem);
        }

        //버리기 버튼
        private void OnClick_RemoveBtn()
        {
            // Takes the selected block off the grid. Its inventory quantity is left as it is.
            if (selectedSlot != null)
            {
                skill.blocks.Remove(selectedSlot);
                selectedSlot = null;
                UpdateState_Editor();
            }
        }

        //종료 버튼
        private void OnClick_ExitBtn()
        {
            // Leaving edit mode drops unsaved edits and returns the state to None through Init.
            Init();
            SetInfo();
        }

        //블럭 선택 이벤트(스킬 슬롯에서 선택)
        private void OnPress_Block(GameObject go, bool isPressed)
        {
            // Grid presses only count in Equip or Edit.
            if (editorState == EditorState.None)
                return;

            // A press selects only when nothing is selected yet, so a held selection is kept until
            // it is saved, reset or removed.
            if (selectedSlot == null && isPressed)
            {
                // The cell index comes from the object name set up in OnFirstShow; skill maps it
                // to the block covering that cell.
                int index = Int32.Parse(go.name);
                selectedSlot = skill.GetSelectedSkillBlockSlot(index);
                Find<PlayerSkillSlotRenderer>("Editor/SkillBlocks").ReDrawSkillSlot(skill);
                UpdateState_Editor();
            }
        }

        //블럭 이동 이벤트
        private void OnDrag_Block(GameObject go, Vector2 delta)
        {
            // Skipped while a previous step is still within its moveDelay.
            if (editorState == EditorState.None || bMove)
                return;

            if (selectedSlot != null)
            {
                // Each drag event that crosses the threshold moves at most one cell.
                MoveDirection? dir = GetMoveDirection(delta);
                if (dir != null)
                    StartCoroutine(MoveBlock((MoveDirection)dir));
            }
        }

        //테스트 버튼
        private void OnClick_DevAddBlockBtn()
        {
            StartCoroutine(PostDevAddPlayerSkillBlockCount());
        }
        #endregion

        #region Tutorial
        //튜토리얼
        //스킬슬롯 튜토리얼 1
        private IEnumerator Tutorial_BlockEquip(bool bFirst)
        {
            // Waits for any open scenario popup to close so tutorial popups never stack.
            yield return new WaitUntil(() => !Tutorial_ScenarioPopup.IsActive);

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            // The three dialogue lines are queued only for the first run; repeats go straight to
            // the touch guide.
            if (bFirst)
            {
                Tutorial_MentData data = new Tutorial_MentData();
                data.type = TutorialMentType.Type_A;
                data.ment = "tutorial_player_skill_trigger_text11";
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
                tutorial.AddMent(data, false);

                data = new Tutorial_MentData();
                data.type = TutorialMentType.Type_A;
                data.ment = "tutorial_player_skill_trigger_text12";
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
                tutorial.AddMent(data, false);

                data = new Tutorial_MentData();
                data.type = TutorialMentType.Type_A;
                data.ment = "tutorial_player_skill_trigger_text13";
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
                tutorial.AddMent(data, false);
            }

            // The touch target is set by OnRender_BlockItem, so this waits until the list has
            // rendered an item with stock.
            yield return new WaitUntil(() => promoteGuideBlockItem != null);
            tutorial.AddTouch(promoteGuideBlockItem.GetComponent<BoxCollider>());
            tutorial.AddEnd();
        }

        //스킬슬롯 튜토리얼 2
        private IEnumerator Tutorial_BlockEditor(bool bFirst)
        {
            yield return new WaitUntil(() => !Tutorial_ScenarioPopup.IsActive);

            // IsProcessTutorial reports true from here until step 3 starts, and the inventory is
            // dimmed while the block is arranged.
            tutorialProcess = true;
            Find("BlockItems/Dim").SetActive(true);

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            if (bFirst)
            {
                Tutorial_MentData data = new Tutorial_MentData();
                data.type = TutorialMentType.Type_A;
                data.ment = "tutorial_player_skill_trigger_text14";
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
                tutorial.AddMent(data, false);

                data = new Tutorial_MentData();
                data.type = TutorialMentType.Type_A;
                data.ment = "tutorial_player_skill_trigger_text15";
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
                tutorial.AddMent(data, false);

                data = new Tutorial_MentData();
                data.type = TutorialMentType.Type_A;
                data.ment = "tutorial_player_skill_trigger_text16";
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
                data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
                tutorial.AddMent(data, false);
            }

            // The toast is queued on every run, with or without the dialogue lines.
            tutorial.AddToastMsg("tutorial_help_text05");
            tutorial.AddEnd();
        }

        //스킬슬롯 튜토리얼 3
        private IEnumerator Tutorial_BlockSave()
        {
            yield return new WaitUntil(() => !Tutorial_ScenarioPopup.IsActive);
            // Ends the tutorial flag that step 2 set.
            tutorialProcess = false;

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            Tutorial_MentData data = new Tutorial_MentData();
            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_player_skill_trigger_text17";
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
            tutorial.AddMent(data, false);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_player_skill_trigger_text18";
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
            tutorial.AddMent(data, false);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_player_skill_trigger_text19";
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
            tutorial.AddMent(data, false);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_player_skill_trigger_text20";
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false, });
            data.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true, });
            tutorial.AddMent(data, false);

            tutorial.AddEnd();
        }
        #endregion        
    }
}
