using Valvador;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 오브젝트를 관리하는 클래스.
/// </summary>
/// <remarks>
/// <para>ObjectPool 객체를 생성하려면 프리팹이 필요합니다.</para>
/// <para>ObjectPool에게서 오브젝트 목록을 가져오려면 ObjectPool 객체가 필요합니다.</para>
/// <para>1. 프리팹을 생성</para>
/// <para>2. ObjectPool 스크립트를 생성하여 Inspector에서 생성한 프리팹을 인스펙터에서 연결</para>
/// <para>- 또는 Get() 함수에 프리팹을 넣어서 풀을 자동 생성할 수 있다.</para>
/// <para>3. ObjectPool에게 GetNext()를 통해서 사용할 객체 하나를 가져온다.</para>
/// </remarks>
public class ObjectPool : MonoBehaviour
{
    /// <summary>
    /// 이펙트 프리팹의 래퍼 클래스
    /// </summary>
    /// <remarks>
    /// 인스펙터에서 프리팹 목록을 넣을 때 사용된다.
    /// </remarks>
    [Serializable]
    public class EffectPrefabContainer
    {
        public GameObject effectPrefab;
    }


    /// <summary>
    /// ObjectPool을 묶어둘 부모 오브젝트의 이름
    /// </summary>
    static string rootName = "ObjectPool";

#region Static Area
    /// <summary>
    /// ObjectPool 리스트
    /// </summary>
    static List<ObjectPool> pools = new List<ObjectPool>();

    /// <summary>
    /// 프리팹 이름을 키로 풀의 이름를 얻는다
    /// </summary>
    public static string GetPoolName(GameObject prefab) {
        // The pool name is the prefab's name alone, so two different prefabs sharing a name
        // resolve to the same pool and the second one's objects come from the first prefab.
        return String.Format("{0}", prefab.name);
    }

    /// <summary>
    /// 이름으로 ObjectPool을 찾는다.
    /// </summary>
    /// <remarks>
    /// 없으면 null을 돌려준다.
    /// </remarks>
    public static ObjectPool Get(string poolName) {
        return pools.Find(p => p.PoolName == poolName);
    }

    /// <summary>
    /// 프리팹을 키로 ObjectPool을 찾는다.
    /// </summary>
    /// <remarks>
    /// 없으면 새로 생성한다.
    /// </remarks>
    public static ObjectPool Get(GameObject prefab) {
        string poolName = GetPoolName(prefab);
        // Only pools that are currently enabled are found, because pools register themselves in
        // OnEnable and leave the list in OnDisable; a disabled pool is invisible here and a second
        // one gets created.
        return Get(poolName) ?? Create(poolName, prefab);
    }

    /// <summary>
    /// 주어진 개수만큼 오브젝트들을 미리 생성하여 가져온다.
    /// </summary>
    public static void Preload(GameObject prefab, int count) {
        if (prefab == null) return;
        ObjectPool pool = Get(prefab);
        pool.Preload(count);
    }

    /// <summary>
    /// 가져온 모든 오브젝트들을 반환한다.
    /// </summary>
    public static void ReturnAllPreloaded() {
        // Iterates the static list directly, so a pool must not be enabled or disabled from inside
        // ReturnPreloaded while this runs.
        pools.ForEach(delegate(ObjectPool pool) { pool.ReturnPreloaded(); });
    }

    /// <summary>
    /// 새로운 ObjectPool을 생성한다.
    /// </summary>
    static ObjectPool Create(GameObject prefab) {
        string poolName = GetPoolName(prefab);
        return Create(poolName, prefab);
    }

    /// <summary>
    /// 이펙트의 지속 시간을 알아낸다.
    /// </summary>
    /// <remarks>
    /// 여러개면 가장 큰 값을 돌려준다. 그 중 하나라도 무한
    /// 시간이면 0을 돌려준다.
    /// </remarks>
    public static float GetEffectDuration(GameObject gameObject) {
        float duration = 0f;

        ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem p in particles) {
            if (p.main.loop) {
                // A looping particle system never ends on its own, so 0 is returned to mean "no
                // auto return", even if other systems have finite durations.
                return 0f; // 반복 가능 오브젝트
            }

            // 파티클 오브젝트 지속 시간
            duration = Mathf.Max(p.main.duration, duration);
        }

        // With no particle systems at all this stays 0, so plain prefabs are never auto-returned.
        return duration;
    }

    /// <summary>
    /// 새로운 ObjectPool을 생성한다.
    /// </summary>
    static ObjectPool Create(string poolName, GameObject prefab) {
        float duration = GetEffectDuration(prefab);
        if (duration > 0f) {
            // Example: a 2.0 second effect gets an auto return time of 2.1 seconds; 0 stays 0 so
            // looping effects keep no timer.
            duration += 0.1f; // 딜레이에 적당한 여유 시간을 포함
        }
        
        // All pools share one root object found by name; if several objects carry that name,
        // whichever Find returns first becomes the parent.
        GameObject root = GameObject.Find(rootName) ?? new GameObject(rootName);

        // GameObject 생성
        GameObject poolObj = new GameObject(poolName);
        poolObj.transform.parent = root.transform;

        // ObjectPool 스크립트 생성
        ObjectPool pool = poolObj.AddComponent<ObjectPool>();
        // These fields are set after AddComponent, so Awake has already run with initialCount 0
        // and nothing was pre-created for code-made pools.
        pool.poolName = poolName;
        pool.prefab = prefab;
        pool.autoReturnTime = duration;
        pool.initialRotation = prefab.transform.localRotation;

        return pool;
    }

    /// <summary>
    /// 주어진 위치에 오브젝트를 보여준다.
    /// </summary>
    /// <remarks>
    /// 주어진 컨테이너의 이펙트 프리팹을 표시한다.
    /// </remarks>
    public static GameObject Show(EffectPrefabContainer prefabContainer, Transform parent) {
        if (prefabContainer != null) {
            return Show(prefabContainer.effectPrefab, parent);
        }
        return null;
    }

    /// <summary>
    /// 주어진 위치에 오브젝트를 보여준다.
    /// </summary>
    /// <remarks>
    /// 프리팹을 통해 풀을 찾는다.
    /// </remarks>
    public static GameObject Show(GameObject prefab, Transform parent) {
        if (prefab != null) {
            return Get(prefab).Show(parent);
        }
        return null;
    }

    /// <summary>
    /// 주어진 위치에 오브젝트를 보여준다.
    /// </summary>
    /// <remarks>
    /// 주어진 컨테이너의 이펙트 프리팹을 표시한다.
    /// </remarks>
    public static GameObject Show(EffectPrefabContainer prefabContainer, Vector3 position, Quaternion rotation, float scaleFactor = 1f) {
        if (prefabContainer != null) {
            return Show(prefabContainer.effectPrefab, position, rotation, scaleFactor);
        }
        return null;
    }

    /// <summary>
    /// 주어진 위치에 오브젝트를 보여준다.
    /// </summary>
    /// <remarks>
    /// 프리팹을 통해 풀을 찾아냅니다.
    /// </remarks>
    public static GameObject Show(GameObject prefab, Vector3 position, Quaternion rotation, float scaleFactor = 1f) {
        if (prefab != null) {
            return Get(prefab).Show(position, rotation, scaleFactor);
        }
        return null;
    }
#endregion
    // Inspector
    [SerializeField]
    string           poolName; // 풀의 이름
    [SerializeField]
    GameObject       prefab; // 풀에 있는 오브젝트의 프리팹. 수동 셋팅하려면 이것을 사용하시오.
    [SerializeField]
    int              initialCount; // 처음 생성 개수
    [SerializeField]
    Vector3          initialPosition; // 처음 생성될 때의 위치
    [SerializeField]
    Quaternion       initialRotation; // 처음 생성될 때의 회전
    [SerializeField]
    float            autoReturnTime; // 0보다 큰 수가 지정된 경우 필요시 지정한 오브젝트가 사용되었을 때 지정한 시간 후에 자동으로 오브젝트를 반환시킨다.
    [SerializeField]
    string           initMethodName; // 해당 오브젝트가 초기화될 때 호출되는 함수의 이름. 보통 ObjectPool에서 사용되는 오브젝트가 반환되어 재사용될 때 호출됩니다.

    /// <summary>
    /// 오브젝트가 대기중인 스택
    /// </summary>
    Stack<GameObject> pooledObjects = new Stack<GameObject>();

    /// <summary>
    /// 분리되어 사용중인 오브젝트 리스트
    /// </summary>
    List<GameObject> activeObjects = new List<GameObject>();

    /// <summary>
    /// 자동 반환 대기중인 코루틴 목록
    /// </summary>
    Dictionary<GameObject, Coroutine> returnTimers = new Dictionary<GameObject, Coroutine>();

    /// <summary>
    /// 미리 가져온 객체의 리스트
    /// </summary>
    List<GameObject> preloadedObjects = new List<GameObject>();

    /// <summary>
    /// 풀의 이름
    /// </summary>
    public string PoolName {
        get {
            if (String.IsNullOrEmpty(poolName)) {
                // Falls back to the GameObject name when the serialized name is empty, so pools
                // set up in the Inspector can be found by their object name.
                return name;
            }
            return poolName;
        }
    }

    /// <summary>
    /// 자동 리턴 시간
    /// </summary>
    public float AutoReturnTime {
        set {
            autoReturnTime = value;
        }
        get {
            return autoReturnTime;
        }
    }

    /// <summary>
    /// 처음 개수만큼 오브젝트를 만들어 풀에 넣어둔다.
    /// </summary>
    void Awake() {
        // Creates initialCount objects through GetNext and immediately returns them, leaving them
        // inactive on the stack; with a prefab still unset this returns an array of nulls, which
        // Return ignores.
        Return(GetNext(initialCount));
    }

    /// <summary>
    /// 풀이 활성화될 때 호출됩니다.
    /// </summary>
    void OnEnable() {
        pools.Add(this);
    }

    /// <summary>
    /// 풀이 비활성화될 때 호출됩니다.
    /// </summary>
    void OnDisable() {
        pools.Remove(this);
    }

    /// <summary>
    /// 활성화된 객체 모두를 반환한다.
    /// </summary>
    public void ReturnAll() {
        Return(activeObjects.ToArray());
    }

    /// <summary>
    /// 다음 사용할 객체를 가져온다.
    /// </summary>
    public GameObject GetNext(object initParam, float returnTime) {
        // 프리팹이 준비되지 않았다면 처리하지 않는다.
        if (prefab == null) {
            return null;
        }

        GameObject go;

        // 풀에 남은 오브젝트가 없다면 새로 생성
        if (pooledObjects.Count == 0) {
            // New instances are parented to the pool so that returned and fresh objects live under
            // the same transform.
            go = GameObject.Instantiate(prefab, initialPosition, initialRotation);
            go.transform.parent = transform;
        }
        else {
            go = pooledObjects.Pop();
            // Recycled objects keep their last scale and parent; only position and rotation are
            // reset here.
            go.transform.position = initialPosition;
            go.transform.rotation = initialRotation;
        }

        go.SetActive(true);
        // The object is tracked before the init message and timer start, so a Return triggered
        // from either is honoured.
        activeObjects.Add(go);

        if (!String.IsNullOrEmpty(initMethodName)) {
            // SendMessage requires a receiver, so if initMethodName is set every prefab instance
            // must implement that method.
            go.SendMessage(initMethodName, initParam);
        }

        if (returnTime > 0f) {
            // The coroutine runs on this pool; if the pool is disabled the timer stops and the
            // object stays active.
            returnTimers[go] = StartCoroutine(ReturnAfter(go, returnTime));
        }

        return go;
    }

    /// <summary>
    /// 다음 사용할 객체를 가져온다.
    /// </summary>
    public GameObject GetNext(object initParam = null) {
        return GetNext(initParam, autoReturnTime);
    }

    /// <summary>
    /// 제네릭 버젼 다음 사용할 객체를 가져온다.
    /// </summary>
    /// <remarks>
    /// 필요한 component를 바로 가져와 사용한다.
    /// </remarks>
    public T GetNext<T>(object initParam = null) where T : Component {
        GameObject go = GetNext(initParam);
        if (go == null) return null;

        return go.GetComponent<T>();
    }

    /// <summary>
    /// 다음 사용할 객체를 주어진 위치에 보여준다.
    /// </summary>
    public GameObject Show(Vector3 position, Quaternion rotation, float scaleFactor = 1f) {
        GameObject go = GetNext();

        if (go != null) {
            Transform t = go.transform;
            t.position = position;
            t.rotation = rotation;
            // Scale is reapplied from the prefab on every Show so a recycled object does not keep
            // an earlier scaleFactor; example: prefab scale 2 with factor 0.5 gives scale 1.
            t.localScale = prefab.transform.localScale * scaleFactor;
        }

        return go;
    }

    /// <summary>
    /// 다음 사용할 객체를 주어진 부모에 붙여 보여준다.
    /// </summary>
    public GameObject Show(Transform parent) {
        GameObject go = GetNext();

        if (go != null && parent != null) {
            Transform t = go.transform;
            t.parent = parent;
            t.localPosition = Vector3.zero;
            // With a null parent the object stays wherever the pool left it, at initialPosition
            // under the pool.
            t.localRotation = initialRotation;
        }

        return go;
    }

    /// <summary>
    /// 주어진 수만큼의 객체를 가져온다.
    /// </summary>
    public GameObject[] GetNext(int count) {
        GameObject[] objects = new GameObject[count];

        for (int i = 0; i < count; ++i) {
            objects[i] = GetNext();
        }

        return objects;
    }

    /// <summary>
    /// 주어진 오브젝트를 반환시킨다.
    /// </summary>
    public void Return(GameObject obj) {
        // Remove succeeding is what guards against double returns, so an object returned twice or
        // from another pool is ignored.
        if (obj != null && activeObjects.Remove(obj)) {
            Coroutine timer;
            if (returnTimers.TryGetValue(obj, out timer)) {
                returnTimers.Remove(obj);
                if (timer != null) StopCoroutine(timer);
            }
            obj.SetActive(false);
            // Reparenting back under the pool keeps the object alive when the parent it was shown
            // under is destroyed.
            obj.transform.parent = transform;
            pooledObjects.Push(obj);
        }
    }

    /// <summary>
    /// 주어진 목록의 모든 객체들을 반환시킨다.
    /// </summary>
    public void Return(GameObject[] objects) {
        foreach (GameObject obj in objects) {
            Return(obj);
        }
    }

    IEnumerator ReturnAfter(GameObject obj, float timeAfter) {
        yield return new WaitForSeconds(timeAfter);
        Return(obj);
    }

    /// <summary>
    /// 주어진 만큼의 객체를 미리 만들어 놓는다.
    /// </summary>
    /// <remarks>
    /// 미리 만들어진 오브젝트는 ReturnPreloaded() 를 통해 반환됩니다.
    /// </remarks>
    public void Preload(int count) {
        // Preload tops up to count rather than adding count; example: 3 already preloaded and
        // Preload(5) creates only 2 more.
        count -= preloadedObjects.Count;

        while (count-- > 0) {
            // Preloaded instances are not parented to the pool and not tracked as active until
            // ReturnPreloaded moves them over.
            GameObject obj = GameObject.Instantiate(prefab);
            obj.transform.position = new Vector3(0f, 1f, 0f);
            preloadedObjects.Add(obj);
        }
    }

    /// <summary>
    /// 가져온 모든 객체를 반환한다.
    /// </summary>
    public void ReturnPreloaded() {
        // They are added to activeObjects first because Return only accepts objects it finds in
        // that list.
        activeObjects.AddRange(preloadedObjects);
        Return(preloadedObjects.ToArray());
        preloadedObjects.Clear();
    }
}
