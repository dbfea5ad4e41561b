/*
 * Runs a 5x5 bingo event board with twelve lines, each line tied to a reward slot. The board can
 * be drawn with points, where the server picks the number, or with fix points, where the player
 * picks a block. The static Show fetches the user's bingo state and hands it to the instance Show,
 * which resets state, fills the UI through SetInfo and may open the cover. A draw goes through
 * PostBingo, which stores the BingoResult and starts ShowBingoResult to animate the pick, mark the
 * block, play completed lines and open reward popups one after another. Three shared flags disable
 * the point buttons and block most clicks while any of them is set. When a result carries a
 * renewed game, the cover closes and its animation-end event swaps in the new board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    /// <summary>
    /// Find paths assume the prefab hierarchy has containers BingoBoard/Block/0..24,
    /// BingoBoard/BingoLine/0..11 and BingoBoard/RewardItem/0..11, which Init fills with instances
    /// of the three prefabs.
    /// </summary>
    public class BingoView : Valvador.UIView
    {
        [SerializeField] GameObject prefab_Item = null;                 //아이템 프리팹
        [SerializeField] GameObject prefab_Block = null;                //블럭 프리팹
        [SerializeField] GameObject prefab_BingoLine = null;            //빙고라인이펙트 프리팹

        /// <summary>
        /// Must match the 25 entries of numberData and booleanData, because the line index math in
        /// InitBingoLineIndex is fixed to a 5x5 grid.
        /// </summary>
        [SerializeField] int blockCount = 25;
        [SerializeField] int allBingoLine = 12;

        [Header("-----------------------------------------------------------------")]
        [Header("[랜덤 선택 연출 시간] : (Effect)"), SerializeField]
        float showTime_RandSelEffect = 0.03f;
        [Header("[마지막 블럭 선택 후 delay]"), SerializeField]
        float delay_SelectedBlock = 0.1f;
        [Header("[라인완성 연출때 블럭 애니 연출시간] : (ani : Complete)"), SerializeField]
        float showTime_CompleteBlock = 0.1f;
        [Header("[라인완성 후 delay]"), SerializeField]
        float delay_CompleteLine = 0.2f;
        [Header("[라인완성 아이템슬롯 애니 연출시간] : (ani : GetItem)"), SerializeField]
        float showTime_GetItem = 1.0f;

        [SerializeField] Animator animatorCover = null;    // BingoBoard에 연결 되어있지 않아서 애니메이션 플레이 할 때 사용!

        // Bingo
        UserBingo bingo;
        BingoResult bingoResult;

        Dictionary<int, List<int>> bingoLineIndexInfos = new Dictionary<int, List<int>>();

        /// <summary>
        /// Set by the PointBtn and FixPointBtn handlers before a request is made. ShowBingoResult
        /// reads it to decide whether to play the random flash sequence.
        /// </summary>
        BingoPointType bingoPointType = BingoPointType.POINT;

        // Flag
        bool bShowBingoResult = false;
        /// <summary>
        /// bShowSelectBlock stays set while the board waits for a fix-point block pick.
        /// bShowCoverAni stays set from OpenCover or CloseCover until the open-end animation event
        /// clears it.
        /// </summary>
        bool bShowSelectBlock = false;
        bool bShowCoverAni = false;

        // Callback
        private static Action<UserBingo> cdt = null;

        /// <summary>
        /// Waits for the GetEventBingo response through UIManager, then opens the view instance
        /// with it, so callers need no reference to the view.
        /// </summary>
        public static void Show()
        {
            Valvador.UIManager.Instance.WaitForResponse(HttpApi.GetEventBingo(), (UserBingo res) =>
            {
                Valvador.UIManager.Instance.View<BingoView>().Show(res);
            });
        }

        /// <summary>
        /// Clears all three flags before SetInfo calls SetState_Buttons, so the buttons start
        /// enabled unless the cover is opened below.
        /// </summary>
        public void Show(UserBingo bingo)
        {
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, false);
            this.bingo = bingo;

            bShowBingoResult = false;
            bShowSelectBlock = false;
            bShowCoverAni = false;

            ShowLayer();

            // 슬롯연출 겹침현상 때문에 show 타이밍에 강제 로딩처리
            for(int i = 0; i < allBingoLine; ++i)
                Find<Animator>("BingoBoard/RewardItem/{0}/ItemSlot", i).Play("Loading", 0, 0);

            // Set
            SetInfo();

            // Cover
            Find("BingoBoard/RefreshCover").SetActive(bingo.check);
            // When bingo.check is set, OpenCover disables the buttons again and plays Open.
            // OnAniEventEnd_BingoCoverOpen enables them once that animation ends.
            if (bingo.check)
                OpenCover();
        }

        /// <summary>
        /// Runs once per view. Init must not run twice, because it adds child prefabs and calls
        /// Dictionary.Add, which throws on a repeated line key.
        /// </summary>
        protected override void OnFirstShow()
        {
            // 이벤트 셋
            EventDelegate.Add(Find<UIButton>("HelpBtn").onClick, OnClick_HelpBtn);
            EventDelegate.Add(Find<UIButton>("PointBtn").onClick, OnClick_PointBtn);
            EventDelegate.Add(Find<UIButton>("FixPointBtn").onClick, OnClick_FixPointBtn);
            EventDelegate.Add(Find<UIButton>("PointAddDevBtn").onClick, OnClick_PointAddDevBtn);
            EventDelegate.Add(Find<UIButton>("BingoBoard/LineRewardInfo/BingoRewardInfoBtn").onClick, OnClick_BingoRewardInfoBtn);
            // The NextLineReward icon shares the tooltip handler with the slot items. Its
            // DataHolder gets the item id in SetInfo_AccrueLineReward.
            UIEventListener.Get(Find("BingoBoard/LineRewardInfo/NextLineReward")).onPress = OnPress_RewardItem;

            // 애니메이션 이벤트
            Find<AnimationEvent_BingoView>("BingoBoard").aniEvent_OpenEnd = OnAniEventEnd_BingoCoverOpen;
            // The open-end callback only clears the cover flag. The close-end callback loads the
            // renewed game and starts the refresh animation.
            Find<AnimationEvent_BingoView>("BingoBoard").aniEvent_CloseEnd = OnAniEventEnd_BingoCoverColse;

            // 개발TEST 버튼 사용여부
            Find("PointAddDevBtn").SetActive(Valvador.NPBUIManager.Instance.IsShowTestBtn(false));
            Init();
        }

        /// <summary>
        /// Builds twelve reward slots and line effects, then 25 blocks. Each block's Nor child
        /// stores its index 0..24 in a DataHolder, which OnClick_Block reads to look up the block's
        /// number. Slot items get their press handler here, and their item ids later.
        /// </summary>
        private void Init()
        {
            // Item Add
            for (int i = 0; i < allBingoLine; ++i)
            {
                // 아이템
                GameObject objItem = NGUITools.AddChild(Find("BingoBoard/RewardItem/{0}", i), prefab_Item);
                objItem.name = "ItemSlot";
                UIEventListener.Get(Valvador.UIUtils.Find(objItem, "Item")).onPress = OnPress_RewardItem;

                // 빙고라인이펙트
                GameObject objBingoLine = NGUITools.AddChild(Find("BingoBoard/BingoLine/{0}", i), prefab_BingoLine);
                objBingoLine.name = "BingoLine";
                // Line effects start hidden. SetInfo_BingoLine turns on the ones that are already
                // complete.
                objBingoLine.SetActive(false);

                // 빙고판 라인별 인덱스정보
                InitBingoLineIndex(i);
            }

            // Block
            for (int i = 0; i < blockCount; i++)
            {
                GameObject objBlock = NGUITools.AddChild(Find("BingoBoard/Block/{0}", i), prefab_Block);
                objBlock.name = "Block";
                UIEventListener.Get(Valvador.UIUtils.Find(objBlock, "Nor")).onClick = OnClick_Block;
                Valvador.UIUtils.Find<Valvador.DataHolder>(objBlock, "Nor").Data = i; // 해당블럭의 인덱스
            }
        }

        // 5x5 블럭의 빙고라인 인덱스 정보
        //    빙고라인이 총 12개(가로 5 + 세로 5 + 대각선 2)
        //    bingoLineIndexInfos - key 빙고라인, value 블록인덱스
        //   [0]     대각선 (20, 16, 12, 8, 4)
        //   [1~5]   가로줄 (0~4 / 5~9 / 10~14 / 15~19 / 20~24)
        //   [6]     대각선 (0, 6, 12, 18, 24)
        //   [7~11]  세로줄 (4열 / 3열 / 2열 / 1열 / 0열)
        private void InitBingoLineIndex(int lineIndex)
        {
            // Each line is five blocks starting at startIndex and stepping by indexStep, e.g.
            // line 0: 20, 16, 12, 8, 4; line 8: 3, 8, 13, 18, 23.
            int startIndex = 0;
            int indexStep = 0;
            switch (lineIndex)
            {
                case 0: startIndex = 20; indexStep = -4; break;
                case 1: startIndex = 0; indexStep = 1; break;
                case 2: startIndex = 5; indexStep = 1; break;
                case 3: startIndex = 10; indexStep = 1; break;
                case 4: startIndex = 15; indexStep = 1; break;
                case 5: startIndex = 20; indexStep = 1; break;
                case 6: startIndex = 0; indexStep = 6; break;
                case 7: startIndex = 4; indexStep = 5; break;
                case 8: startIndex = 3; indexStep = 5; break;
                case 9: startIndex = 2; indexStep = 5; break;
                case 10: startIndex = 1; indexStep = 5; break;
                case 11: startIndex = 0; indexStep = 5; break;
                // A lineIndex outside 0..11 leaves start 0 and step 0, so the list becomes 0, 0,
                // 0, 0, 0.
                default: break;
            }

            List<int> blockedIndexinfo = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                blockedIndexinfo.Add(startIndex);
                startIndex = startIndex + indexStep;
            }

            // Add throws if the same lineIndex comes in twice, so each line must be built only
            // once.
            bingoLineIndexInfos.Add(lineIndex, blockedIndexinfo);
        }

        // UI 정보 셋
        private void SetInfo()
        {
            // 이벤트 일시
            Find<UILabel>("EventDate").text = string.Format(Localization.Get("common_eventDate"), bingo.startDtm.ToString("yyyy.MM.dd HH:mm"), bingo.endDtm.ToString("yyyy.MM.dd HH:mm"));

            // SetInfo_BingoLine calls IsBingo, which needs bingoLineIndexInfos already filled by
            // Init. SetState_Buttons at the end reflects whatever flags are currently set.
            SetInfo_AccrueLineReward();
            SetInfo_BingoLineReward();
            SetInfo_BingoLine();
            SetInfo_BingoBlock();
            SetInfo_Buttons();
            SetState_Buttons();
        }

        // 다음 라인누적 리워드
        private void SetInfo_AccrueLineReward(bool bShowEffect = false)
        {
            GameObject obj = Find("BingoBoard/LineRewardInfo");
            Valvador.UIUtils.Find<UILabel>(obj, "CurrentBingoLine").text = bingo.accrueLines.ToString();

            // Expects the returned data to hold at least one reward, because only rewards[0] is
            // shown and stored.
            BingoRewardData data = CommonData.gameData.GetNextAccrueLineReward(bingo.accrueLines);
            ItemData itemData = CommonData.gameData.GetItemData(data.rewards[0].id);
            TextureStyles.ItemIcon(Valvador.UIUtils.Find<UITexture>(obj, "NextLineReward"), itemData);
            Valvador.UIUtils.Find<UILabel>(obj, "NextLineReward/Label").text = string.Format(Localization.Get("BingoLobby_BingoLineReward"), data.rewardLine);
            // The stored item id is what OnPress_RewardItem reads to open the tooltip.
            Valvador.UIUtils.Find<Valvador.DataHolder>(obj, "NextLineReward").Data = data.rewards[0].id;
            // The effect is turned on only after a line-accrue reward popup, when ShowBingoResult
            // passes true.
            Valvador.UIUtils.Find<EffectManager>(obj, "NextLineReward").Set(bShowEffect);
        }

        // 빙고라인별 리워드
        private void SetInfo_BingoLineReward()
        {
            GameObject obj = Find("BingoBoard/RewardItem");

            UserBingoEventLineReward itemLine = null;
            ItemData itemdata = null;
            // Slot i shows itemData[i], so itemData is expected to have no more entries than the
            // twelve slots.
            for (int i = 0; i < bingo.itemData.Count; i++)
            {
                itemLine = bingo.itemData[i];
                itemdata = CommonData.gameData.GetItemData((int)itemLine.rewardItemId);
                TextureStyles.ItemIcon(Valvador.UIUtils.Find<UITexture>(obj, "{0}/ItemSlot/Item", i), itemdata);
                Valvador.UIUtils.Find<UILabel>(obj, "{0}/ItemSlot/Num", i).text = itemLine.amount.ToString("N0");
                Valvador.UIUtils.Find<Valvador.DataHolder>(obj, "{0}/ItemSlot/Item", i).Data = (int)itemLine.rewardItemId;
                // Pairs with the Loading state played in Show and CloseCover. The slot is then
                // jumped to Acquired if a receive date exists, otherwise to Default.
                Valvador.UIUtils.Find<Animator>(obj, "{0}/ItemSlot", i).SetTrigger("LoadComplete");
                Valvador.UIUtils.Find<Animator>(obj, "{0}/ItemSlot", i).Play(itemLine.receiveDtm.HasValue ? "Acquired" : "Default", 0, 0);
            }
        }

        // 빙고라인
        private void SetInfo_BingoLine()
        {
            GameObject obj = Find("BingoBoard/BingoLine");
            for (int i = 0; i < allBingoLine; ++i)
                Valvador.UIUtils.Find(obj, "{0}/BingoLine", i).SetActive(IsBingo(i));
        }

        // 빙고블럭
        private void SetInfo_BingoBlock()
        {
            GameObject obj = Find("BingoBoard/Block");

            // Block Set
            for (int i = 0; i < blockCount; i++)
            {
                // numberData[i] is the number printed on block i. Both the Nor and Get faces get
                // the label, so whichever face shows carries it.
                Valvador.UIUtils.Find<UILabel>(obj, "{0}/Block/Nor/Label", i).text = bingo.numberData[i].ToString();
                Valvador.UIUtils.Find<UILabel>(obj, "{0}/Block/Get/Label", i).text = bingo.numberData[i].ToString();
                // A booleanData value above 0 marks the block as acquired.
                Valvador.UIUtils.Find<Animator>(obj, "{0}/Block", i).Play(bingo.booleanData[i] > 0 ? "Acquired" : "Default", 0, 0);
            }
        }

        // 버튼정보
        private void SetInfo_Buttons()
        {
            Find<UILabel>("PointBtn/Point").text = string.Format(Localization.Get("BingoLobby_Point"), bingo.point.ToString("N0"));
            Find<UILabel>("PointBtn/Cost").text = bingo.bingoPointCost.ToString("N0");

            Find<UILabel>("FixPointBtn/Point").text = string.Format(Localization.Get("BingoLobby_CompletePoint"), bingo.fixPoint.ToString("N0"));
            Find<UILabel>("FixPointBtn/Cost").text = bingo.fixPointCost.ToString("N0");
        }

        // 버튼등에 상태값
        private void SetState_Buttons()
        {
            // Both buttons are enabled only when no flag is set. Every handler that changes a flag
            // calls this method, except RefreshCover.
            Find<UIButton>("PointBtn").isEnabled = (!bShowBingoResult && !bShowSelectBlock && !bShowCoverAni);
            Find<UIButton>("FixPointBtn").isEnabled = (!bShowBingoResult && !bShowSelectBlock && !bShowCoverAni);
        }

        // 해당라인에 빙고라인 체크
        private bool IsBingo(int lineIndex)
        {
            // A line is complete only when none of its five blocks has booleanData 0. A lineIndex
            // missing from the map throws KeyNotFoundException.
            foreach (int blockIndex in bingoLineIndexInfos[lineIndex])
            {
                if (bingo.booleanData[blockIndex] == 0)
                    return false;
            }
            return true;
        }

        // 해당 블록인덱스가 포함된 라인정보 가져오기
        private List<int> GetLineFromBlockIndex(int blockIndex)
        {
            List<int> lineInfos = new List<int>();
            foreach (var lineKeyValue in bingoLineIndexInfos)
            {
                if (lineKeyValue.Value.Contains(blockIndex))
                    lineInfos.Add(lineKeyValue.Key);
            }

            return lineInfos;
        }

        // 빙고요청 결과 보여주기
        private IEnumerator ShowBingoResult()
        {
            // Disables the buttons for the whole sequence. They are enabled again only after the
            // last reward popup closes.
            bShowBingoResult = true;
            SetState_Buttons();

            int index = 0;
            bool blockGetState = false;
            // The server returns a number, not a position, so the block is found by searching
            // numberData for bingoResult.number.
            int blockIndex = bingo.numberData.FindIndex(p => p == bingoResult.number);

            // 포인트타입인경우
            if (bingoPointType == BingoPointType.POINT)
            {
                // 포인트타입인경우 랜덤블럭 30회 수행후 지정블럭에 멈춤
                List<int> randomNums = new List<int>();
                // Random.Range with int arguments excludes the maximum, so the numbers are 1..25.
                // Each is then looked up in numberData, which assumes the board holds exactly
                // those numbers.
                for (int i = 0; i < 30; ++i)
                    randomNums.Add(UnityEngine.Random.Range(1, 26));

                foreach(int num in randomNums)
                {
                    index = bingo.numberData.FindIndex(p => p == num);
                    // The flash goes on the Get or Nor face to match the block's current state, so
                    // it lands on the visible child.
                    blockGetState = bingo.booleanData[index] > 0;

                    Find<EffectManager>("BingoBoard/Block/{0}/Block/{1}", index, blockGetState ? "Get" : "Nor").Set(true);
                    Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("BINGO_EVENT_03");
                    yield return new WaitForSeconds(showTime_RandSelEffect);
                }
            }

            // 누른 지정블럭의 이펙트
            blockGetState = bingo.booleanData[blockIndex] > 0;
            Find<EffectManager>("BingoBoard/Block/{0}/Block/{1}", blockIndex, blockGetState ? "Get" : "Nor").Set(true);
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("BINGO_EVENT_04");

            yield return new WaitForSeconds(showTime_RandSelEffect);


            // 결과에 따른 ANI [중복 : GetExisting / 신규 : GetNew]
            Find<Animator>("BingoBoard/Block/{0}/Block", blockIndex).Play(bingoResult.duplicated ? "GetExisting" : "GetNew", 0, 0);

            yield return new WaitForSeconds(delay_SelectedBlock);

            // 블럭획득ANI끝난 후

            // 블록획득상태 조건처리
            if (!bingoResult.duplicated)
            {
                // 블록의 획득상태는 라인체크 전 해줘야 라인만들어질때 정상적으로 빙고라인 체크된다...
                int prevBooleaData = bingo.booleanData[blockIndex];
                bingo.booleanData[blockIndex] = 1;

                // 빙고라인이 생겼는지 체크하여 연출처리
                List<int> checkLineIndexs = GetLineFromBlockIndex(blockIndex);
                foreach (int lineIndex in checkLineIndexs)
                {
                    // Only lines that contain this block are checked, so lines completed earlier
                    // do not replay.
                    if (prevBooleaData == 0 && IsBingo(lineIndex))
                    {
                        Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("BINGO_EVENT_06");

                        // 빙고연출
                        Find("BingoBoard/BingoLine/{0}/BingoLine", lineIndex).SetActive(true);
                        Find<Animator>("BingoBoard/BingoLine/{0}/BingoLine/Sprite", lineIndex).Play("Complete", 0, 0);

                        // 빙고라인되는 블럭들 연출
                        List<int> blockIndexs = bingoLineIndexInfos[lineIndex];
                        foreach (int block in blockIndexs)
                        { 
                            Find<Animator>("BingoBoard/Block/{0}/Block", block).Play("Complete", 0, 0);
                            yield return new WaitForSeconds(showTime_CompleteBlock);
                        }
                        yield return new WaitForSeconds(delay_CompleteLine);

                        // 아이템슬롯 연출
                        Find<Animator>("BingoBoard/RewardItem/{0}/ItemSlot", lineIndex).Play("GetItem", 0, 0);
                        yield return new WaitForSeconds(showTime_GetItem);
                    }
                }
            }

            // Reused across up to three popups. Each wait loop yields until its popup closes, so
            // line rewards, the accrue-line reward and the point reward appear one at a time.
            Valvador.PopupState pState = null;

            // 중복번호인 경우 처리
            if (bingoResult.duplicated)
            {
                // A duplicate number shows a toast with fixEarnPoint and restarts the tween on the
                // fix-point label.
                string msg = string.Format(Localization.Get("BingoPopup_OverlapNumber"), bingo.fixEarnPoint.ToString("N0"));
                Valvador.NPBUIManager.Instance.Popup<ToastMessagePopup>().Open(msg);
                Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("BINGO_EVENT_05");

                // 완성도 연출
                Find<TweenScale>("FixPointBtn/Point").ResetToBeginning();
                Find<TweenScale>("FixPointBtn/Point").PlayForward();
            }

            // 포인트셋
            bingo.point = bingoResult.point;
            // The server's point and fixPoint replace the local values, and SetInfo_Buttons
            // redraws both labels.
            bingo.fixPoint = bingoResult.fixPoint;
            SetInfo_Buttons();

            // 빙고라인 리워드 획득 팝업
            if (bingoResult.lineReward != null && bingoResult.lineReward.Count > 0)
            {
                // Converts each line reward into an Item, because that is what
                // CommonItemRewardPopup takes.
                List<Item> rewards = new List<Item>();
                foreach (UserBingoEventLineReward reward in bingoResult.lineReward)
                {
                    Item item = new Item();
                    item.id = (int)reward.rewardItemId;
                    item.type = reward.rewardItemType;
                    item.amount = reward.amount;
                    rewards.Add(item);
                }

                pState = Valvador.UIManager.Instance.Popup<CommonItemRewardPopup>().Open(rewards, Localization.Get("BingoPopup_Reward_Bingo"));
                while (!Valvador.PopupEnumExtentions.IsClosed(pState.State)) { yield return null; }
            }

            // 만족라인 누적 리워드
            bingo.accrueLines = bingoResult.accrueLines;
            // accrueLines is updated first, so SetInfo_AccrueLineReward computes the next reward
            // from the new count. Its effect is shown only when an accrue reward was granted.
            if (bingoResult.lineAccrueReward != null && bingoResult.lineAccrueReward.Count > 0)
            {
                pState = Valvador.UIManager.Instance.Popup<CommonItemRewardPopup>().Open(bingoResult.lineAccrueReward, Localization.Get("BingoPopup_Reward_Line"));
                while (!Valvador.PopupEnumExtentions.IsClosed(pState.State)) { yield return null; }
                SetInfo_AccrueLineReward(true);
            }
            else
            {
                SetInfo_AccrueLineReward(false);
            }

            // 완성도 리워드
            if (bingoResult.accruePointReward != null)
            {
                // Fix-point rewards are opened as their own popup, after the line popups.
                Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("BINGO_EVENT_07");
                pState = Valvador.UIManager.Instance.Popup<CommonItemRewardPopup>().Open(bingoResult.accruePointReward, Localization.Get("BingoPopup_Reward_Point"));
                while (!Valvador.PopupEnumExtentions.IsClosed(pState.State)) { yield return null; }
            }

            // Flag
            bShowBingoResult = false;
            // Re-enables the buttons. If a renewed game follows, CloseCover sets bShowCoverAni and
            // disables them again right away.
            SetState_Buttons();

            // 뚜껑 닫기 및 초기화
            if (bingoResult.renewGame != null)
                CloseCover();
        }

        // 완성도 사용시 블럭선택모드 연출
        private void ShowFixSelectBlock(bool bShow)
        {
            // Only unacquired blocks switch between Selectable and Default, so acquired blocks
            // keep their Acquired state. The caller is responsible for calling SetState_Buttons.
            bShowSelectBlock = bShow;

            // 선택가능 블럭 On
            for (int i = 0; i < bingo.booleanData.Count; i++)
            {
                // 미획득 블럭만 연출
                if (bingo.booleanData[i] == 0)
                    Find<Animator>("BingoBoard/Block/{0}/Block", i).Play(bShow ? "Selectable" : "Default", 0, 0);
            }
        }

        // 빙고판 연출
        private void OpenCover()
        {
            // Shows the cover and plays Open. The buttons stay disabled until the open-end event
            // clears the flag.
            bShowCoverAni = true;
            SetState_Buttons();

            Find("BingoBoard/RefreshCover").SetActive(true);
            animatorCover.Play("Open", 0, 0);
        }

        private void RefreshCover()
        {
            // Does not call SetState_Buttons. The buttons therefore keep the disabled state left
            // by CloseCover, because the SetInfo call before this runs while the flag is still
            // set.
            bShowCoverAni = true;
            Find("BingoBoard/RefreshCover").SetActive(true);
            animatorCover.Play("Refresh", 0, 0);
        }

        // 빙고판 리뉴연출
        private void CloseCover()
        {
            // Puts every reward slot back into Loading, so the SetInfo call after the close ends
            // can trigger LoadComplete on them again.
            bShowCoverAni = true;
            SetState_Buttons();

            Find("BingoBoard/RefreshCover").SetActive(true);

            for (int i = 0; i < allBingoLine; ++i)
                Find<Animator>("BingoBoard/RewardItem/{0}/ItemSlot", i).Play("Loading", 0, 0);

            animatorCover.Play("Close", 0, 0);
        }

        /// <summary>
        /// Reloads the bingo state in place instead of reopening the view. The finally block clears
        /// Loading both on normal completion and on yield break.
        /// </summary>
        private IEnumerator GetEventBingo()
        {
            try
            {
                Loading = true;

                using (var req = HttpApi.GetEventBingo())
                {
                    // Any request error sends the player to the home screen instead of leaving the
                    // view waiting.
                    HttpApiUtils.SetCustomErrorHandler(req, _ => Valvador.NPBUIManager.Instance.GoToHome(), false);

                    // Polls once per frame until the request reaches a final state.
                    while (Valvador.HttpRequestStatesExtensions.IsFinal(req.State) == false)
                    {
                        yield return null;
                    }

                    // On a non-OK result the stored bingo stays unchanged, and the finally block
                    // still clears Loading.
                    if (Valvador.HttpResultStatesExtensions.IsOK(req.ResultState) == false)
                        yield break;

                    bingo = HttpApiUtils.GetResponse<UserBingo>(req);

                    SetInfo();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        // 빙고 요청
        private IEnumerator PostBingo(int number, BingoPointType type)
        {
            try
            {
                Loading = true;
                // number is 0 for point draws, where the server picks, and the chosen block's
                // number for fix-point draws.
                using (var req = HttpApi.PostBingo(number, type))
                {
                    HttpApiUtils.SetCustomErrorHandler(req, _ => Valvador.NPBUIManager.Instance.GoToHome(), false);

                    while (Valvador.HttpRequestStatesExtensions.IsFinal(req.State) == false)
                    {
                        yield return null;
                    }

                    // On failure no result is stored and ShowBingoResult never starts. In
                    // fix-point mode, selection was already turned off in OnClick_Block.
                    if (Valvador.HttpResultStatesExtensions.IsOK(req.ResultState) == false)
                        yield break;

                    // Point Type에 따라 빙고비용을 사용 포인트에 더한다.
                    // bingoResult.point는 서버 업데이트에 따라 차감된 Point 값이 오기 때문
                    if (type == BingoPointType.POINT)
                        bingo.usedPoint += bingo.bingoPointCost;

                    // 빙고결과
                    bingoResult = HttpApiUtils.GetResponse<BingoResult>(req);

                    // 빙고결과 처리
                    StartCoroutine(ShowBingoResult());
                }
            }
            finally
            {
                // Clears Loading as soon as ShowBingoResult is started. That coroutine runs on its
                // own and guards the UI through bShowBingoResult.
                Loading = false;
            }
        }

        // Interaction
        private void OnClick_HelpBtn()
        {
            // Ignored while a result, a block selection or a cover animation is in progress.
            if (bShowBingoResult || bShowSelectBlock || bShowCoverAni) return;

            Valvador.UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.Bingo);
        }

        // 빙고일반신청
        private void OnClick_PointBtn()
        {
            if (bShowBingoResult || bShowSelectBlock || bShowCoverAni) return;

            // The type is recorded before the cost check, and ShowBingoResult reads it later.
            bingoPointType = BingoPointType.POINT;

            // Point 보유갯수 조건처리
            if (bingo.point < bingo.bingoPointCost)
            {
                // Example: 90 points against a cost of 100 shows this message and sends no
                // request.
                Valvador.NPBUIManager.Instance.MessagePopup.Open("BingoPopup_NoPoint", Valvador.PopupResults.Close);
                return;
            }

            StartCoroutine(PostBingo(0, bingoPointType));
        }

        // 빙고완성도신청
        private void OnClick_FixPointBtn()
        {
            if (bShowBingoResult || bShowSelectBlock || bShowCoverAni) return;

            // Checks fix points against their own cost before selection mode is entered.
            if (bingo.fixPoint < bingo.fixPointCost)
            {
                Valvador.NPBUIManager.Instance.MessagePopup.Open("BingoPopup_NoCompletePoint", Valvador.PopupResults.Close);
                return;
            }

            // 수동선택 블럭활성화
            bingoPointType = BingoPointType.FIX_POINT;
            // Enters block selection. The call to SetState_Buttons right after it disables both
            // buttons, because bShowSelectBlock is now set.
            ShowFixSelectBlock(true);
            SetState_Buttons();
        }

        private void OnClick_PointAddDevBtn()
        {
            // This button is active only when IsShowTestBtn allows it, and the busy flags are not
            // checked here.
            StartCoroutine(PostDevBingoPoint());
        }

        /// <summary>
        /// [개발테스트용] 빙고승급 포인트 추가하기
        /// </summary>
        private IEnumerator PostDevBingoPoint()
        {
            try
            {
                Loading = true;

                using (var req = HttpApi.PostDevBingoPoint())
                {
                    HttpApiUtils.SetCustomErrorHandler(req, _ => Valvador.NPBUIManager.Instance.GoToHome(), false);

                    while (Valvador.HttpRequestStatesExtensions.IsFinal(req.State) == false)
                    {
                        yield return null;
                    }

                    if (Valvador.HttpResultStatesExtensions.IsOK(req.ResultState) == false)
                        yield break;

                    // The response replaces the whole bingo state, and SetInfo redraws the board
                    // from it.
                    bingo = HttpApiUtils.GetResponse<UserBingo>(req);

                    SetInfo();

                }
            }
            finally
            {
                Loading = false;
            }
        }

        // 빙고리워드 안내
        private void OnClick_BingoRewardInfoBtn()
        {
            if (bShowBingoResult || bShowSelectBlock || bShowCoverAni) return;

            // The popup receives the current bingo state as it is.
            Valvador.UIManager.Instance.Popup<BingoRewardPopup>().Open(bingo);
        }

        private void OnPress_RewardItem(GameObject go, bool isPressed)
        {
            // An item id of 0 means the slot has no item set, and the press is ignored. Pressing
            // opens the tooltip and releasing closes it.
            int itemId = (int)go.GetComponent<Valvador.DataHolder>().Data;
            if (itemId == 0) return;

            if (isPressed)
                Valvador.UIManager.Instance.Popup<Tooltip_ItemPopup>().Open(itemId);
            else
                Valvador.UIManager.Instance.Popup<Tooltip_ItemPopup>().Close();
        }

        // [블럭의]선택시 - 완성도신청(FIX_POINT)일때...
        private void OnClick_Block(GameObject go)
        {
            // 선택모드 블럭선택만...
            if (bShowSelectBlock == false) return;
            // Any click outside selection mode is ignored. Leaving selection mode restores the
            // Default state of unacquired blocks before the request goes out.
            ShowFixSelectBlock(false);

            // 해당블럭의 인덱스
            int blockIndex = (int)go.GetComponent<Valvador.DataHolder>().Data;

            // 선택한 블럭의 인덱스의 실제 번호를 가져온다.
            int blockNumber = bingo.numberData[blockIndex];
            StartCoroutine(PostBingo(blockNumber, bingoPointType));
        }

        // BingoBoardAni 활용
        private void OnAniEventEnd_BingoCoverOpen()
        {
            // The end of the open animation clears the cover flag and enables the buttons.
            bShowCoverAni = false;
            SetState_Buttons();
        }

        private void OnAniEventEnd_BingoCoverColse()
        {
            // The renewed game from the last result becomes the board, SetInfo redraws it, and
            // RefreshCover then plays Refresh.
            bingo = bingoResult.renewGame;
            SetInfo();
            RefreshCover();
        }
    }
}
