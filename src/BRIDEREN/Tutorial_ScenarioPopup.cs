/*
 * Runs a scripted tutorial as a queue of steps: the Add methods enqueue steps, and the Loop
 * coroutine, started in OnShow, takes them out one at a time and runs each to completion before
 * the next. Input steps overlay the target collider and wait on flags set by event handlers hooked
 * in OnFirstShow. Each step clears its flag before waiting, then passes the gesture on to the real
 * target with SendMessage. Ment steps type out a dialogue line and wait for the player to finish
 * it, and an End step closes the popup and stops Loop. OnShow clears the queue, so steps must be
 * added after the popup is shown.
 */
namespace BRIDEREN
{
    using Valvador;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class Tutorial_ScenarioPopup : NGUIPopup
    {
        [SerializeField]
        private GameObject prefab_HightLight;
        /// <summary>
        /// FIFO of pending steps; only Loop removes entries, apart from Clear in OnShow and
        /// SkipTutorial.
        /// </summary>
        private Queue<Step> steps = new Queue<Step>();
        /// <summary>
        /// Highlight overlays are reused: any entry that is inactive in the hierarchy counts as
        /// free.
        /// </summary>
        private List<UIWidget> highLightWidgetPool = new List<UIWidget>();
        [SerializeField]
        private Tutorial_ScenarioNavCharacter naviCharacter;
        private TypewriterEffect curTypewriterEffect;
        private GameObject curArrow;
        /// <summary>
        /// skipMent and mentEnd must both be true before PlayMent finishes; the first is set by
        /// MentDisplayFinish, the second by the typewriter's onFinished.
        /// </summary>
        private bool skipMent;
        /// <summary>
        /// touched, pressed and longPressed are set by the DataHolder events on "Touch/Widget" and
        /// reset by the matching Relay coroutine before it waits.
        /// </summary>
        private bool touched;
        private bool pressed;
        private bool longPressed;
        private bool mentEnd;
        /// <summary>
        /// Set by the ToastMsg animation's end event; the ToastMsg step waits on it.
        /// </summary>
        private bool toastMsgEnd;

        public void AddCallback(Action callback)
        {
            this.steps.Enqueue(new Step { stepType = StepTypes.Callback, callback = callback });
        }

        public void AddDelay(float delay)
        {
            this.steps.Enqueue(new Step { stepType = StepTypes.Delay, delay = delay });
        }

        public void AddEnd()
        {
            this.steps.Enqueue(new Step { stepType = StepTypes.End });
        }

        public void AddHighLight(List<UIWidget> highlightWidgets, float delay = 2.5f)
        {
            this.steps.Enqueue(new Step { stepType = StepTypes.HighLight, highlightWidgets = highlightWidgets, delay = delay });
        }

        public void AddLongPress(BoxCollider collider)
        {
            this.steps.Enqueue(new Step { stepType = StepTypes.LongPress, collider = collider });
        }

        /// <summary>
        /// The user's tutorial step is captured at enqueue time, falling back to FINISH when there
        /// is no user. A null mentPosition places the ment at Vector3.zero.
        /// </summary>
        public void AddMent(Tutorial_MentData mentData, bool skippable = false, List<UIWidget> highlightWidgets = null, Vector3? mentPosition = new Vector3?(), Action customSkipAction = null)
        {
            TutorialStep finish = (CommonData.user != null) ? CommonData.user.tutorialStep : TutorialStep.FINISH;
            this.steps.Enqueue(new Step { mentData = mentData, stepType = StepTypes.Ment, mentPosition = mentPosition.HasValue ? mentPosition.Value : Vector3.zero, skippable = skippable, highlightWidgets = highlightWidgets, customSkipAction = customSkipAction, tutorialStep = finish });
        }

        public void AddPress(BoxCollider collider)
        {
            this.steps.Enqueue(new Step { stepType = StepTypes.Press, collider = collider });
        }

        public void AddSwipe(UIScrollView scrollView, float delay = 0)
        {
            this.steps.Enqueue(new Step { stepType = StepTypes.Swipe, scrollView = scrollView, delay = delay });
        }

        public void AddToastMsg(string toastMsg)
        {
            this.steps.Enqueue(new Step { toastMsg = toastMsg, stepType = StepTypes.ToastMsg });
        }

        public void AddTouch(BoxCollider collider)
        {
            this.steps.Enqueue(new Step { stepType = StepTypes.Touch, collider = collider });
        }

        /// <summary>
        /// The frame is hidden for the whole wait and shown again afterward.
        /// </summary>
        private IEnumerator Delay(Step step)
        {
            this.IsFrameVisible = false;
            yield return new WaitForSeconds(step.delay);
            this.IsFrameVisible = true;
        }

        /// <summary>
        /// Returns the first pooled widget that is not active in the hierarchy. When none is free,
        /// it instantiates a new one under "HighLight" and adds it to the pool.
        /// </summary>
        private UIWidget GetHighLightWidget()
        {
            UIWidget item = this.highLightWidgetPool.Find(delegate (UIWidget p) {
                return !p.gameObject.activeInHierarchy;
            });
            if (item == null)
            {
                GameObject obj2 = NGUITools.AddChild(base.Find("HighLight"), this.prefab_HightLight);
                item = obj2.GetComponent<UIWidget>();
                this.highLightWidgetPool.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Frame/BG is reactivated here because ShowHighLightWidget turns it off while highlights
        /// are shown.
        /// </summary>
        private void HideAll_HighLightWidget()
        {
            this.highLightWidgetPool.ForEach(delegate (UIWidget p) {
                p.gameObject.SetActive(false);
            });
            base.Find("Frame/BG").SetActive(true);
        }

        private IEnumerator HighLightWidget(Step step)
        {
            this.ShowHighLightWidget(step.highlightWidgets);
            yield return new WaitForSeconds(step.delay);
            this.HideAll_HighLightWidget();
        }

        /// <summary>
        /// A two-stage dismissal. While the text is still typing, the first input completes it;
        /// once typing has stopped, the next input marks the ment as skipped. With no ment
        /// displayed yet, it does nothing.
        /// </summary>
        private void MentDisplayFinish()
        {
            if (curTypewriterEffect == null) return;

            if (curTypewriterEffect.isActive)
            {
                curTypewriterEffect.Finish();
            }
            else
            {
                skipMent = true;
            }
        }

        private void OnAniEventEnd_ToastMsg()
        {
            this.toastMsgEnd = true;
        }

        /// <summary>
        /// Registered as the typewriter's onFinished callback: it shows the continue arrow, marks
        /// typing as done and silences the loop sound.
        /// </summary>
        private void OnFinishedMent()
        {
            curArrow.SetActive(true);
            mentEnd = true;
            Find("Ment/LoopSound").SetActive(false);
        }

        protected override void OnDisableLayer()
        {
            // The static IsActive follows this layer's enable and disable events.
            IsActive = false;
        }

        protected override void OnEnableLayer()
        {
            IsActive = true;
        }

        internal override void OnEscapePressed()
        {
            MentDisplayFinish();
        }
        
        /// <summary>
        /// Runs once: it routes Dim clicks to MentDisplayFinish, hooks the touch widget's events,
        /// pre-creates five hidden highlight widgets and wires the toast animation's end event.
        /// </summary>
        protected override void OnFirstShow()
        {
            EventDelegate.Set(this.Find<UIButton>("Dim").onClick, delegate {
                this.MentDisplayFinish();
            });
            Find<DataHolder>("Touch/Widget").OnEvent.Add(new DataEvents { OnClick = delegate (DataEventSource e) {
                this.touched = true;
            }, OnLongPress = delegate (DataEventSource e) {
                this.longPressed = true;
            }, OnPress = delegate (DataEventSource e, bool b) {
                // pressed latches true on any press-down, and a later release (b false) does not
                // clear it, so RelayPress sees the press.
                this.pressed = this.pressed || b;
            } });
            for (int i = 0; i < 5; i++)
            {
                GameObject item = NGUITools.AddChild(Find("HighLight"), prefab_HightLight);
                item.SetActive(false);
                UIWidget widget = item.GetComponent<UIWidget>();
                this.highLightWidgetPool.Add(widget);
            }
            this.Find<AnimationEventEnd>("ToastMsg").aniEventEnd = new AnimationEventEnd.AniEventEnd(this.OnAniEventEnd_ToastMsg);
        }

        /// <summary>
        /// Polls once per frame while the queue is empty. Callback steps run synchronously; every
        /// other step type is awaited as a nested coroutine. Only an End step leaves the loop.
        /// </summary>
        private IEnumerator Loop()
        {
            while (true)
            {
                if (steps.Count <= 0)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                Step current = steps.Dequeue();

                switch (current.stepType)
                {
                    case StepTypes.Ment:
                        yield return StartCoroutine(PlayMent(current));
                        break;

                    case StepTypes.Touch:
                        yield return StartCoroutine(RelayTouch(current));
                        break;

                    case StepTypes.Press:
                        yield return StartCoroutine(RelayPress(current));
                        break;

                    case StepTypes.LongPress:
                        yield return StartCoroutine(RelayLongPress(current));
                        break;

                    case StepTypes.Swipe:
                        yield return StartCoroutine(RelaySwipe(current));
                        break;

                    case StepTypes.Callback:
                        if (current.callback != null)
                        {
                            current.callback();
                        }
                        break;

                    case StepTypes.Delay:
                        yield return StartCoroutine(this.Delay(current));
                        break;


                    case StepTypes.HighLight:
                        yield return StartCoroutine(HighLightWidget(current));
                        break;

                    case StepTypes.ToastMsg:
                        yield return StartCoroutine(ToastMsg(current));
                        break;


                    case StepTypes.End:
                        this.Close();
                        yield break;
                }
            }
        }

        /// <summary>
        /// Resets every overlay to hidden and the frame to visible before starting the step loop.
        /// </summary>
        protected override void OnShow()
        {
            IsFrameVisible = true;
            base.Find("Touch/Widget/LongPressEffect").SetActive(false);
            base.Find("Touch/Widget/TouchEffect").SetActive(false);
            base.Find("Touch").SetActive(false);
            base.Find("Drag").SetActive(false);
            base.Find("Ment").SetActive(false);
            base.Find("Ment/LoopSound").SetActive(false);
            base.Find("Ment/Type_A/Arrow").SetActive(false);
            base.Find("Ment/Type_B/Arrow").SetActive(false);
            base.Find("Ment/Type_C/Arrow").SetActive(false);
            base.Find("ToastMsg").SetActive(false);
            this.steps.Clear();
            // The queue is cleared before Loop starts, so any steps enqueued earlier are dropped.
            this.StartCoroutineWhenActive("Loop", 0);
        }

        public void SetPressed()
        {
            this.pressed = true;
        }

        /// <summary>
        /// Moves and sizes the touch widget over the collider, then sets the Touch texture's
        /// borders (left, bottom, right, top) so they surround an area the size of the collider.
        /// The formula treats local positions as measured from the texture's centre. Example:
        /// texture 1000x600, widget at local (100, 50), collider 200x100 gives left 500, right 300,
        /// top 200, bottom 300.
        /// </summary>
        private void SetTouchPosition(BoxCollider collider)
        {
            UITexture uiTexture = Find<UITexture>("Touch");
            var touchWidget = Find<UIWidget>("Touch/Widget");
            var trsTouchWidget = touchWidget.transform;
            Vector4 vector;
            vector = new Vector4();
            int x = (int) collider.size.x;
            int y = (int) collider.size.y;
            trsTouchWidget.position = collider.transform.position;
            // The collider's centre offset is applied on top of its transform position.
            trsTouchWidget.localPosition += collider.center;
            NGUIUtils.Size(touchWidget, x, y);
            // The touch widget's own collider gets the same size, so taps over the area reach the
            // DataHolder events.
            touchWidget.GetComponent<BoxCollider>().size = collider.size;
            vector.x = trsTouchWidget.localPosition.x - (x / 2) + (uiTexture.width / 2);
            vector.z = uiTexture.width - vector.x - x;
            vector.w = -trsTouchWidget.localPosition.y - (y / 2) + (uiTexture.height / 2);
            vector.y = uiTexture.height - vector.w - y;
            uiTexture.border = vector;
        }

        private void ShowHighLightWidget(List<UIWidget> highlightWidgets)
        {
            // With a null or empty list nothing happens and Frame/BG stays visible.
            if ((highlightWidgets != null) && (highlightWidgets.Count > 0))
            {
                base.Find("Frame/BG").SetActive(false);
                foreach (UIWidget widget in highlightWidgets)
                {
                    UIWidget highLightWidget = GetHighLightWidget();
                    highLightWidget.width = widget.width;
                    highLightWidget.height = widget.height;
                    highLightWidget.pivot = widget.pivot;
                    // Parenting to the target with a zero local position and unit scale copies its
                    // placement. Moving the widget back under "HighLight" then keeps that world
                    // position.
                    highLightWidget.transform.parent = widget.transform;
                    highLightWidget.transform.localPosition = Vector3.zero;
                    highLightWidget.transform.localScale = Vector3.one;
                    highLightWidget.transform.parent = Find<Transform>("HighLight");
                    highLightWidget.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Displays one line of dialogue and waits for the player to finish it. The key is shown
        /// localized when a localization entry exists, and as raw text otherwise. Only the panel
        /// for the ment's type is active, and highlights stay up until the ment ends.
        /// </summary>
        private IEnumerator PlayMent(Step step)
        {
            string mentStr = Localization.Exists(step.mentData.ment) ? Localization.Get(step.mentData.ment) : step.mentData.ment;

            Find("Ment/Type_A").SetActive(step.mentData.type == TutorialMentType.Type_A);
            Find("Ment/Type_B").SetActive(step.mentData.type == TutorialMentType.Type_B);
            Find("Ment/Type_C").SetActive(step.mentData.type == TutorialMentType.Type_C);

            Find<Transform>("Ment/{0}", step.mentData.type.ToString()).localPosition = step.mentPosition;

            UILabel labelMent = Find<UILabel>("Ment/{0}/Ment", step.mentData.type.ToString());
            curArrow = Find("Ment/{0}/Arrow", step.mentData.type.ToString());
            labelMent.text = mentStr;
            Find("Extra/Levelup").SetActive(step.mentData.extraType.HasValue && step.mentData.extraType.Value == TutorialExtraType.Levelup);

            skipMent = false;

            // 건너뛰기 버튼 활성화 여부 세팅
            Find("Ment/SkipBtn").SetActive(step.skippable);
            // Set replaces any earlier handler, so the skip confirmation always refers to the
            // current step.
            EventDelegate.Set(Find<UIButton>("Ment/SkipBtn").onClick, delegate
            {
                PopupState state = UIManager.Instance.Popup<MessagePopup>().Open(Localization.Get("tutorial_scenario_skip"), false);
                state.OnOK = delegate (PopupState p) {
                    this.StartCoroutine("SkipTutorial", step);
                };
            });
            Find("Ment").SetActive(true);
            curArrow.SetActive(false);

            Find("Ment/LoopSound").SetActive(true);

            // The navigator is initialized only once; the coroutine waits frame by frame until it
            // reports ready.
            if (!naviCharacter.initialized)
            {
                naviCharacter.Initialize(step.mentData);
                while (!naviCharacter.initialized)
                {
                    yield return null;
                }
            }
            // The character animation runs in parallel and is not awaited.
            StartCoroutine(naviCharacter.Play(step.mentData));

            curTypewriterEffect = labelMent.GetComponent<TypewriterEffect>();
            // Clearing before adding keeps exactly one OnFinishedMent callback on this typewriter.
            curTypewriterEffect.onFinished.Clear();
            curTypewriterEffect.ResetToBeginning();
            curTypewriterEffect.onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.OnFinishedMent)));

            ShowHighLightWidget(step.highlightWidgets);

            // Leaves only when typing has finished and the player has also dismissed the line.
            while (!skipMent || !mentEnd)
            {
                yield return new WaitForEndOfFrame();
            }

            naviCharacter.Play_LastLoop(step.mentData);

            Find("Ment").SetActive(false);
            curArrow.SetActive(false);

            HideAll_HighLightWidget();
        }
        
        /// <summary>
        /// Waits until the target collider is active and enabled, then shows the long-press overlay
        /// over it with the frame hidden. Once a long press registers, it restores the frame and
        /// forwards OnLongPress to the target.
        /// </summary>
        private IEnumerator RelayLongPress(Step step)
        {
            while (!step.collider.gameObject.activeInHierarchy || !step.collider.enabled)
            {
                yield return new WaitForEndOfFrame();
            }
            SetTouchPosition(step.collider);
            Find("Touch").SetActive(true);
            Find("Touch/Widget/LongPressEffect").SetActive(true);
            Find("Frame").SetActive(false);
            // The flag is cleared here so that a gesture from before this step does not count.
            longPressed = false;
            while (!longPressed)
            {
                yield return new WaitForEndOfFrame();
            }
            Find("Touch/Widget/LongPressEffect").SetActive(false);
            Find("Touch").SetActive(false);
            Find("Frame").SetActive(true);
            step.collider.gameObject.SendMessage("OnLongPress", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Makes the player swipe through every page of a centring scroll view and then return to
        /// the page that was centred at the start. The scroll view must have a UICenterOnChild
        /// component.
        /// </summary>
        private IEnumerator RelaySwipe(Step step)
        {
            List<GameObject> remained = new List<GameObject>();
            float x0 = step.scrollView.transform.localPosition.x;
            UICenterOnChild center = step.scrollView.GetComponent<UICenterOnChild>();
            for (int i = 0; i < step.scrollView.transform.childCount; i++)
            {
                remained.Add(step.scrollView.transform.GetChild(i).gameObject);
            }

            Find<UIDragScrollView>("Drag").scrollView = step.scrollView;

            // The starting page is removed from the list, so only a move to a different page ends
            // the next wait.
            GameObject initialCenter = center.centeredObject;
            remained.Remove(initialCenter);

            Find("Drag").SetActive(true);
            Find("Drag/Left").SetActive(true);
            Find("Drag/Right").SetActive(true);

            while (!remained.Contains(center.centeredObject))
            {
                yield return new WaitForEndOfFrame();
            }
            remained.Remove(center.centeredObject);

            // The direction comes from whether the scroll view's x grew since the step began. The
            // arrow for that direction is hidden, leaving the other one as a hint.
            bool right = step.scrollView.transform.localPosition.x > x0;
            if (right)
            {
                Find("Drag/Right").SetActive(false);
            }
            else
            {
                Find("Drag/Left").SetActive(false);
            }

            while (remained.Count > 0)
            {
                // Each frame drops whichever page is centred; removing a page already gone has no
                // effect.
                remained.Remove(center.centeredObject);
                yield return new WaitForEndOfFrame();
            }

            // After every page has been visited, only the arrow for the first swipe's direction is
            // shown, and the coroutine waits for the return to the starting page.
            Find("Drag/Left").SetActive(!right);
            Find("Drag/Right").SetActive(right);

            while (initialCenter != center.centeredObject)
            {
                yield return new WaitForEndOfFrame();
            }

            Find("Drag/Left").SetActive(false);
            Find("Drag/Right").SetActive(false);

            // DURING DELAY
            if (step.delay > 0)
            {
                yield return new WaitForSeconds(step.delay);
            }
            
            Find("Drag").SetActive(false);
        }

        /// <summary>
        /// Same flow as RelayLongPress, using the touch effect and forwarding OnClick once a click
        /// registers.
        /// </summary>
        private IEnumerator RelayTouch(Step step)
        {
            while (!step.collider.gameObject.activeInHierarchy || !step.collider.enabled) yield return new WaitForEndOfFrame();
            SetTouchPosition(step.collider);
            
            Find("Touch").SetActive(true);
            Find("Touch/Widget/TouchEffect").SetActive(true);
            Find("Frame").SetActive(false);
            touched = false;
            while (!touched) yield return new WaitForEndOfFrame();
            Find("Touch/Widget/TouchEffect").SetActive(false);
            Find("Touch").SetActive(false);
            Find("Frame").SetActive(true);
            step.collider.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Same flow as RelayTouch, finishing once any press-down has been seen.
        /// </summary>
        private IEnumerator RelayPress(Step step)
        {
            while (!step.collider.gameObject.activeInHierarchy || !step.collider.enabled) yield return new WaitForEndOfFrame();
            SetTouchPosition(step.collider);

            Find("Touch").SetActive(true);
            Find("Touch/Widget/TouchEffect").SetActive(true);
            Find("Frame").SetActive(false);
            pressed = false;
            while (!pressed)
                yield return new WaitForEndOfFrame();
            Find("Touch/Widget/TouchEffect").SetActive(false);
            Find("Touch").SetActive(false);
            Find("Frame").SetActive(true);
            // Only a press-down (true) is forwarded; no matching release is sent.
            step.collider.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Counts queued steps only; the step Loop is currently running is not included.
        /// </summary>
        public int RemainedStepCount
        {
            get
            {
                return this.steps.Count;
            }
        }

        /// <summary>
        /// Reads and writes the active state of the "Frame" object directly.
        /// </summary>
        public bool IsFrameVisible
        {
            get
            {
                return base.Find("Frame").activeSelf;
            }
            set
            {
                base.Find("Frame").SetActive(value);
            }
        }

        /// <summary>
        /// Runs when the skip confirmation is accepted. With a custom skip action, it runs that
        /// action, clears the queue and closes the popup. Otherwise it loads the Lobby view, with
        /// Loading reset in finally even if LoadLevel throws.
        /// </summary>
        private IEnumerator SkipTutorial(Step step)
        {
            if (step.customSkipAction != null)
            {
                step.customSkipAction();
                steps.Clear();
                Close();
                yield break;
            }

            try
            {
                Loading = true;
                UIManager.Instance.LoadLevel("Lobby", "LobbyView", null);
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Plays the toast animation from its start, waits for its end event, then hides the toast
        /// and empties its label.
        /// </summary>
        private IEnumerator ToastMsg(Step step)
        {
            string tolastStr = Localization.Exists(step.toastMsg) ? Localization.Get(step.toastMsg) : step.toastMsg;

            Find("ToastMsg").SetActive(true);

            Find<UILabel>("ToastMsg/Label").text = tolastStr;
            Find<Animator>("ToastMsg").Play("Tutorial_ToastMessage", 0, 0.0f);

            toastMsgEnd = false;

            while (!toastMsgEnd)
            {
                yield return new WaitForEndOfFrame();
            }

            Find("ToastMsg").SetActive(false);
            Find<UILabel>("ToastMsg/Label").text = string.Empty;
        }

        public PopupState Open()
        {
            return this.ShowPopup();
        }

        /// <summary>
        /// Static, so it reflects whichever instance last had its layer enabled or disabled.
        /// </summary>
        public static bool IsActive { get; private set; }

        /// <summary>
        /// One record type for every step kind; each Add method fills only the fields its step type
        /// reads.
        /// </summary>
        private class Step
        {
            public Vector3 mentPosition = Vector3.zero;
            public Tutorial_MentData mentData;
            public string toastMsg;

            public StepTypes stepType;
            public BoxCollider collider;
            public UIScrollView scrollView;

            public bool skippable;
            public TutorialStep tutorialStep;
            public Action customSkipAction;
            public float delay;
            public List<UIWidget> highlightWidgets;

            public Action callback;
        }

        private enum StepTypes
        {
            Ment,
            Touch,
            Press,
            LongPress,
            Swipe,
            Callback,
            Delay,
            HighLight,
            ToastMsg,
            End
        }
    }
}
