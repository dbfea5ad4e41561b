/*
 * Shows a drop-down of automatic lineup strategies built from the serialized autoTypes strings,
 * and returns the chosen one as an AutoLineupType when the popup closes with OK. OnFirstShow fills
 * the list and hooks the change handler once. OnShow preselects the first entry on each opening
 * and, during the lineup tutorial step, starts a guided tutorial. OnChange_AutoType maps the
 * picked string back to its index, and OnResult passes that index on as the result parameter.
 */
using Valvador;
using System.Collections;
using UnityEngine;

namespace BRIDEREN
{
    public class AutoLineupPopup : NGUIPopup
    {
        [SerializeField]
        private string[] autoTypes;

        private UIPopupList popupBox;
        /// <summary>
        /// Holds the enum's default value until the list reports a change that matches an entry.
        /// </summary>
        private AutoLineupType selectedType;

        public AutoLineupPopup() : base()
        {

        }

        public PopupState Open()
        {
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            popupBox = Find<UIPopupList>("Info/PopupList");
            foreach (var type in autoTypes)
            {
                popupBox.AddItem(type);
            }

            EventDelegate.Add(popupBox.onChange, OnChange_AutoType);
        }

        protected override void OnShow()
        {
            if (autoTypes.Length > 0)
            {
                popupBox.Set(autoTypes[0]);
            }

            if (CommonData.user.tutorialStep == TutorialStep.LINE_UP)
            {
                // The coroutine is started on UIManager.Instance rather than on this popup, so it
                // runs under that object's lifetime.
                UIManager.Instance.StartCoroutine(Tutorial());
            }
        }

        protected override void OnResult(PopupResults result)
        {
            if (result == PopupResults.OK)
            {
                // Only OK publishes the choice; any other result leaves ResultParam as it was.
                state.ResultParam = selectedType;
            }

            base.OnResult(result);
        }

        void OnChange_AutoType()
        {
            string selectType = Find<UIPopupList>("Info/PopupList").value;
            // Linear string match: duplicate labels resolve to the first index, and a value found
            // in no entry leaves selectedType unchanged.
            for (int i = 0; i < autoTypes.Length; i++)
            {
                if (autoTypes[i] == selectType)
                {
                    selectedType = (AutoLineupType)i;
                    break;
                }
            }
        }

        IEnumerator Tutorial()
        {
            // Waits for any tutorial scenario popup already on screen to go away before opening a
            // new one.
            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            var data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_B;
            data.ment = "tutorial_scenario_order_text08";//오더 전략 선택 후 ok버튼 누르세요
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });

            tutorial.AddMent(data);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_B;
            data.ment = "tutorial_scenario_order_text09";// 설정한 정보대로 게임이 진행됩니다
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });

            tutorial.AddMent(data);
            // After the two talk steps, the tutorial asks for a touch on this popup's OK button
            // collider, then AddEnd closes the sequence.
            tutorial.AddTouch(Find<BoxCollider>("Info/Frame/OK"));

            tutorial.AddEnd();
        }
    }
}
