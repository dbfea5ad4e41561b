/*
 * Manages a UI effect object. It either instantiates a prefab under this object or uses this
 * object itself, then collects the effect's renderers and widgets. It keeps their layer, sorting
 * order, render queue and depth in line with the NGUI panel and widget around them. On enable it
 * adds the nearest parent UIPanel's sorting order, and on disable it subtracts the amount recorded
 * in addedSortingOrder. FixedUpdate keeps the queue and depth one step in front of or behind a
 * target widget, and the Set overloads show or hide the effect, building it on first use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;


namespace EffectManagerField
{
    /// <summary>
    /// Serialized settings for following a target widget's draw order, plus the single prefab to
    /// instantiate as the effect.
    /// </summary>
    [System.Serializable]
    public class RenderQueueOption
    {
        public enum RenderTargetType
        {
            FRONT = 0,
            BACK,
        }
        public UIWidget m_target = null;                //어떤 렌더큐를 따라갈지
        public RenderTargetType m_type = RenderTargetType.FRONT;    //따라갈때 앞에 있을지 뒤에있을지
        public GameObject effectPrefab = null;          //이펙트 프리팹 - 하나만 연결
    }

    /// <summary>
    /// Serialized settings for the effect's starting visibility and for the layer name applied to
    /// its whole hierarchy.
    /// </summary>
    [System.Serializable]
    public class OtherEffectOption
    {
        public bool hiddenStart = false;                //시작할때 회색이미지 등 숨길 것을가지고 시작하는지
        public string layer = "UI";                     //이펙트 레이어 설정
    }
}

/// <summary>
/// 이펙트를 만들고 빼내오는데 있어서 조금 더 용이하게
/// 하려고 만든 것 - 이펙트 매니저를 붙이면 그 하위에 있는 이펙트 오브젝트를 다 가져옴
/// </summary>
public class EffectManager : MonoBehaviour
{
    [SerializeField]
    private EffectManagerField.RenderQueueOption renderQueueOption = null;      //렌더큐 옵션
    [SerializeField]
    private EffectManagerField.OtherEffectOption otherEffectOption = null;      //이펙트 옵션
    [SerializeField]
    private bool checkScrollEffect = false;                                     //UIPanel 드래그용 이펙트 자체적으로 만든 것 확인용
    private Renderer[] _renderers;                                              //이펙트 랜더러들
    private UIWidget[] _widgets;                                                //이펙트 위젯들
    /// <summary>
    /// Render queue last written to the renderers; SetRenderQueue rewrites materials only when the
    /// computed queue differs from it.
    /// </summary>
    private int _lastQueue;                                                     //마지막 렌더큐
    /// <summary>
    /// Last depth written to the widgets; it starts at -1, so any other computed depth is applied
    /// on the first pass.
    /// </summary>
    private int _lastDepth = -1;                                                //마지막 뎁스
    private bool isModifier = false;                                            //수정중인지 여부
    private bool isHiddenState = false;                                         //숨김 상태인지
    /// <summary>
    /// Amount currently added to every renderer's sortingOrder; ResetSortingOrder subtracts exactly
    /// this so the original orders come back.
    /// </summary>
    private int addedSortingOrder = 0;                                          //추가된 sorting order 값
    /// <summary>
    /// Target drawCall queue seen on the previous check; an unchanged value makes SetRenderQueue
    /// return early.
    /// </summary>
    private int beforeTargetRenderQueue = 0;                                    //타겟의 렌더큐 변경을 감지하기 위해 사용

    public bool IsShow { get; private set; }        //이펙트 상태
    public GameObject EffectObj { get; private set; }   //이펙트 그 자체 오브젝트

    private void Awake()
    {
        // A Set call on an inactive object builds the effect and then activates the object, which
        // runs Awake; this guard stops a second build.
        if(EffectObj != null)
        { return; } //이미 설정했다면 해줄 필요없음
        SetEffect();
    }

    #region Util
    /// <summary>
    /// 지정한 오브젝트와 그 하위 오브젝트의 레이어를 설정함
    /// </summary>
    /// <param name="t"></param>
    /// <param name="layerName"></param>
    private void SetEffectLayer(Transform t, string layerName)
    {
        t.gameObject.layer = LayerMask.NameToLayer(layerName);

        // Recurses through every descendant, including inactive ones, so the whole effect
        // hierarchy shares one layer.
        foreach (Transform child in t)
        {
            SetEffectLayer(child, layerName);
        }
    }

    /// <summary>
    /// 가장 가까운 부모 UIPanel의 소팅오더를 가져옴
    /// </summary>
    /// <returns></returns>
    private int GetParentSortingOrder()
    {
        // Walks from this object up through its parents and returns the first UIPanel's
        // sortingOrder, or 0 when no ancestor has a panel.
        for (var t = transform; t != null; t = t.parent)
        {
            var target = t.GetComponent<UIPanel>();
            if(target != null)
            {
                return target.sortingOrder;
            }
        }

        return 0;
    }
    #endregion End of Util

    #region SortingOrder
    /// <summary>
    /// 프리팹 인스턴스 반들기
    /// </summary>
    private void SetEffect()
    {
        // The offset is read before ResetSortingOrder zeroes it, so a rebuilt effect gets the same
        // offset the old renderers had. With 5 added, the old renderers lose 5 and the new ones
        // gain 5.
        int offset = addedSortingOrder;
        if (_renderers != null)
        {
            ResetSortingOrder();
        }

        // An old instance is destroyed only when it is a spawned copy, since destroying this
        // object would also destroy the manager. Detaching it first takes it out of the hierarchy
        // at once, because Destroy only takes effect at the end of the frame.
        if (EffectObj != null && EffectObj != gameObject)
        {
            EffectObj.transform.SetParent(null);
            Destroy(EffectObj);
        }

        //프리팹 있으면 복제 해옴
        if (renderQueueOption.effectPrefab != null)
        {
            EffectObj = InstantiateEffect(renderQueueOption.effectPrefab, transform);
        }
        else
        {
            EffectObj = gameObject;
        }

        // Both arrays include inactive children, so hidden parts of the effect are also sorted,
        // queued and layered.
        _renderers = EffectObj.GetComponentsInChildren<Renderer>(true);
        _widgets = EffectObj.GetComponentsInChildren<UIWidget>(true);

        foreach (Renderer r in _renderers)
        {
            r.sortingOrder += offset;
        }
        addedSortingOrder = offset;

        SetEffectLayer(EffectObj.transform, otherEffectOption.layer);

        // With hiddenStart set, the effect begins inactive until a Set call shows it.
        EffectObj.SetActive(!otherEffectOption.hiddenStart);
    }

    /// <summary>
    /// 지정한 게임 오브젝트를 상속해서 가져옴
    /// </summary>
    /// <param name="original"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    private GameObject InstantiateEffect(GameObject original, Transform parent)
    {
        var original_obj = GameObject.Instantiate(original);

        // The copy is placed at the parent's origin with unit scale, and it keeps the prefab's
        // name without Unity's "(Clone)" suffix.
        original_obj.transform.parent = parent;
        original_obj.transform.localPosition = Vector3.zero;
        original_obj.transform.localScale = new Vector3(640f, 640f, 640f);
        original_obj.transform.localScale = Vector3.one;
        original_obj.name = original.name;

        return original_obj;
    }

    private void OnUpdate_EffectState()
    {
        UpdateSortingOrder();

        // Scroll effects are moved to the "Default" layer and are given a ScrollViewEffectItem
        // component only once.
        if(checkScrollEffect)
        {
            SetEffectLayer(EffectObj.transform, "Default");

            if (EffectObj.GetComponent<ScrollViewEffectItem>() == null)
            {
                EffectObj.AddComponent<ScrollViewEffectItem>();
            }
        }
    }

    /// <summary>
    /// OnEnable and OnDisable work as a pair: enabling adds the parent panel's sortingOrder and
    /// disabling removes it, so toggling the object does not pile up offsets.
    /// </summary>
    private void OnEnable()
    {
        OnUpdate_EffectState();
    }

    private void OnDisable()
    {
        ResetSortingOrder();
    }

    private void ResetSortingOrder()
    {
        foreach (Renderer r in _renderers)
        {
            r.sortingOrder -= addedSortingOrder;
        }

        addedSortingOrder = 0;
    }

    /// <summary>
    /// Adds the parent panel's order on top of each renderer's current value and records it: a
    /// renderer at 2 under a panel with sortingOrder 10 becomes 12, and addedSortingOrder becomes
    /// 10.
    /// </summary>
    private void UpdateSortingOrder()
    {
        int sortingOrder = GetParentSortingOrder();

        foreach (Renderer r in _renderers)
        {
            r.sortingOrder += sortingOrder;
        }

        addedSortingOrder = sortingOrder;
    }

    /// <summary>
    /// Rebuilds the effect from the current prefab setting, replacing any instance spawned earlier.
    /// </summary>
    public void AlreadySetEffectObj()
    {
        SetEffect();
    }
    #endregion End of SetSortingOrder

    #region Set
    /// <summary>
    /// 일단 이펙트 프리팹 없이 설정
    /// </summary>
    /// <param name="isShow"></param>
    public void Set(bool isShow)
    {
        if(EffectObj == null)
        {
            SetEffect();
        }

        isHiddenState = !isShow;

        // The manager object is activated first so the effect can show; the first activation also
        // runs Awake and OnEnable.
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        // Turning the effect off before on makes a shown effect restart even if it was already
        // visible. When the effect is this object itself, this also runs OnDisable and then
        // OnEnable, which refreshes the sorting offset.
        if (isShow)
        {
            EffectObj.SetActive(false);
        }

        EffectObj.SetActive(isShow);
        IsShow = isShow;
    }

    public void Set(bool isShow, UnityEngine.Vector3 pos)
    {
        if (EffectObj == null)
        {
            SetEffect();
        }

        isHiddenState = !isShow;

        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        // The position is set relative to the effect's parent before the effect is re-enabled.
        EffectObj.transform.localPosition = pos;

        if (isShow)
        {
            EffectObj.SetActive(false);
        }

        EffectObj.SetActive(isShow);
        IsShow = isShow;
    }

    public void Set(bool isShow, bool gameObjectShow, Action<GameObject> onSet = null)
    {
        if (EffectObj == null)
        {
            SetEffect();
        }

        isHiddenState = !isShow;

        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        if (isShow)
        {
            EffectObj.SetActive(false);
        }

        EffectObj.SetActive(isShow);
        // The manager's own visibility is set last, so a gameObjectShow of false hides everything,
        // including an effect that was just shown.
        gameObject.SetActive(gameObjectShow);

        // onSet receives the effect object, so the caller can adjust it after it is shown or
        // hidden.
        if (onSet != null && EffectObj != null)
        {
            onSet(EffectObj);
        }

        IsShow = isShow;
    }

    /// <summary>
    /// 프리팹 있는 상태에서 이펙트 설정
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="isShow"></param>
    public void Set(bool isShow, GameObject prefab)
    {
        // Replaces the prefab and always rebuilds, destroying any instance spawned earlier; unlike
        // the other overloads, this one does not activate the manager object.
        renderQueueOption.effectPrefab = prefab;
        SetEffect();
        isHiddenState = !isShow;

        if (isShow)
        {
            EffectObj.SetActive(false);
        }

        EffectObj.SetActive(isShow);
        IsShow = isShow;
    }

    public void Set(bool isShow, Action<GameObject> onSet)
    {
        Set(isShow);
        IsShow = isShow;

        if (onSet != null && EffectObj != null)
        {
            onSet(EffectObj);
        }
    }
    #endregion End of Set

    #region ETC_Functions
    /// <summary>
    /// 클릭시 보여질 이펙트의 렌더큐를 전환함
    /// </summary>
    public void ClickEffect(NPBUIManager.ClickEffectObject obj, Action<NPBUIManager.ClickEffectObject> onFinish)
    {
        // The object is activated before the coroutine starts, because Unity cannot start a
        // coroutine on an inactive object.
        gameObject.SetActive(true);

        foreach (Renderer re in _renderers)
        {
            if (re != null)
            { re.material.renderQueue = 3500; }
        }

        StartCoroutine(DestroyClickObj(obj, onFinish));
    }

    /// <summary>
    /// 클릭이펙트를 숨김
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="onFinish"></param>
    /// <returns></returns>
    IEnumerator DestroyClickObj(NPBUIManager.ClickEffectObject obj, Action<NPBUIManager.ClickEffectObject> onFinish)
    {
        // After 2 seconds the click effect is handed back through onFinish and this object is
        // deactivated. If the object is deactivated sooner, the coroutine stops and onFinish is
        // not called.
        yield return new WaitForSeconds(2f); //지연 해줌
        onFinish(obj); //클릭이펙트 오브젝트 반환

        this.gameObject.SetActive(false);
    }
    #endregion End of ETC_Functions

    private void FixedUpdate()
    {
        // Render-order syncing runs only once an effect exists and a target widget is set.
        if (EffectObj == null)
        { return; }

        if (renderQueueOption.m_target != null)
        {
            SetRenderQueue();
            SetRenderDepth();
        }
    }

    /// <summary>
    /// 렌더큐 설정함
    /// </summary>
    private void SetRenderQueue()
    {
        //참조 실패라면 처리하지 않음
        if(renderQueueOption.m_target.drawCall == null)
        {
            return;
        }

        if (beforeTargetRenderQueue == renderQueueOption.m_target.drawCall.renderQueue)
        { return; } //동일해도 하지않음

        // The effect sits one queue step from the target: a target drawCall queue of 3000 gives
        // 3001 for FRONT and 2999 for BACK.
        bool isFront = renderQueueOption.m_type == EffectManagerField.RenderQueueOption.RenderTargetType.FRONT;
        var targetQueueNumber = renderQueueOption.m_target.drawCall.renderQueue;
        beforeTargetRenderQueue = targetQueueNumber;

        if (renderQueueOption.m_target != null)
        {
            targetQueueNumber += isFront ? 1 : -1;
        }
        else
        {
            targetQueueNumber = 3090;
        }

        if (_lastQueue != targetQueueNumber)
        {
            _lastQueue = targetQueueNumber;

            foreach (Renderer re in _renderers)
            {
                if(re != null)
                {
                    // The target's drawCall is given addedSortingOrder and every renderer copies
                    // it, so the effect and the widget share one sorting order and only the queue
                    // separates them.
                    renderQueueOption.m_target.GetComponent<UIWidget>().drawCall.sortingOrder = addedSortingOrder;
                    re.sortingOrder = renderQueueOption.m_target.GetComponent<UIWidget>().drawCall.sortingOrder;

                    // Materials without an _IgnoreQueue property always take the new queue;
                    // materials that have it keep their own queue when its value is 1 or more.
                    if (!re.material.HasProperty("_IgnoreQueue"))
                    {
                        re.material.renderQueue = _lastQueue;
                    }
                    else if (re.material.GetFloat("_IgnoreQueue") < 1f)
                    {
                        re.material.renderQueue = _lastQueue;
                    }
                }
            }
        }
    }

    private void SetRenderDepth()
    {
        if(_widgets == null && _widgets.Length == 0)
        { return; } //로드 실패

        // Depth follows the same one-step rule as the queue: a target depth of 10 gives 11 for
        // FRONT and 9 for BACK, and it is written to every widget when it changes.
        bool isFront = renderQueueOption.m_type == EffectManagerField.RenderQueueOption.RenderTargetType.FRONT;
        var targetQueueNumber = renderQueueOption.m_target.depth;
        targetQueueNumber += isFront ? 1 : -1;

        if (_lastDepth != targetQueueNumber)
        {
            _lastDepth = targetQueueNumber;

            foreach (UIWidget wid in _widgets)
            {
                wid.depth = _lastDepth;
            }
        }
    }

    private IEnumerator SetRenderQueueDelay()
    {
        yield return null;
    }
}
