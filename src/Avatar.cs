/*
 * Dresses a skinned character at runtime by swapping body parts. Awake indexes every transform
 * under this object by name and records the bare mesh for each part type. Wear removes any worn
 * part of that type, copies the source's SkinnedMeshRenderers onto new children, rebinds their
 * bones by name to this avatar's skeleton and hides the bare part; RemoveWorn undoes this.
 * Renderers named with "Number" keep their materials so ApplyNumberTexture can paint one generated
 * texture onto them. Awake must run before any Wear, since rebinding reads the catalog.
 */
using System.Collections.Generic;
using BRIDEREN;
using UnityEngine;

public class Avatar : MonoBehaviour
{
	/// <summary>
	/// Flat name-to-Transform lookup for a whole hierarchy, filled once by a depth-first walk from
	/// the given root. Dictionary.Add throws if two transforms share a name, so the rig needs
	/// unique names.
	/// </summary>
	class TransformCatalog : Dictionary<string, Transform>
	{
		public TransformCatalog(Transform t)
		{
			this.Catlog(t);
		}

		void Catlog(Transform t)
		{
			this.Add(t.name, t);
			foreach (Transform child in t)
			{
				this.Catlog(child);
			}
		}

		public Transform Find(string name)
		{
			Transform t;
			this.TryGetValue(name, out t);
			return t;
		}
	}
	
	/// <summary>
	/// Built in Awake from this object's hierarchy at that moment; parts added later by Wear are
	/// not in it, so bones resolve only against the original skeleton.
	/// </summary>
	TransformCatalog catlog;
	[SerializeField]
	Transform helmetTransform;
	[SerializeField]
	Transform leftBatHandTransform;
	[SerializeField]
	Transform rightBatHandTransform;
    [SerializeField]
    Transform leftPitchHandTransform;
	[SerializeField]
	Transform rightPitchHandTransform;
    [SerializeField]
	Transform leftCatchHandTransform;
	[SerializeField]
	Transform rightCatchHandTransform;
	[SerializeField]
	Transform catcherCatchHandTransform;

	[SerializeField]
	ShadowProjector shadowProjector;

    /// <summary>
    /// Bare body mesh per part type, shown again whenever the worn part of that type is removed.
    /// </summary>
    Dictionary<PARTS_TYPE, Transform> nakedBody = new Dictionary<PARTS_TYPE, Transform>();
    // 착용한 복장
    Dictionary<PARTS_TYPE, Transform> wornBody = new Dictionary<PARTS_TYPE, Transform>();
    // 영구 번호 패치
    List<Material> numberMaterials = new List<Material>();
    // 임시 번호 패치
    TextToTextureMaker textMaker = new TextToTextureMaker();

	public GameObject HelmatObj { get; set; }

	public Transform LeftBatHand
	{
		get { return leftBatHandTransform; }
	}

	public Transform RightBatHand
	{
		get { return rightBatHandTransform; }
	}

    public Transform LeftPitchHand
    {
        get { return this.leftPitchHandTransform; }
    }

	public Transform RightPitchHand
	{
		get { return this.rightPitchHandTransform; }
	}

    public Transform LeftCatchHand
    {
        get { return this.leftCatchHandTransform; }
    }

	public Transform RightCatchHand
	{
		get { return this.rightCatchHandTransform; }
	}

	public Transform CatcherCatchHand
	{
		get { return this.catcherCatchHandTransform; }
	}

    public void Awake()
    {
        // If Awake runs again, clearing first keeps the Add calls below from throwing on keys
        // already present.
        Release();
        this.catlog = new TransformCatalog(gameObject.transform);
        // Only these five part types get a bare mesh; RemoveWorn and AddParts index nakedBody by
        // type, so any other type throws there.
        nakedBody.Add(PARTS_TYPE.HEAD, FindNakedParts("Face_yellow"));
        nakedBody.Add(PARTS_TYPE.BODY, FindNakedParts("body"));
        nakedBody.Add(PARTS_TYPE.ARM, FindNakedParts("arms"));
        nakedBody.Add(PARTS_TYPE.LHAND, FindNakedParts("hand_L"));
        nakedBody.Add(PARTS_TYPE.RHAND, FindNakedParts("hand_R"));
    }

    public bool isShadowEnabled
    {
        get
        {
            return null != this.shadowProjector && this.shadowProjector.enabled;
        }

        set 
        {
            if (null != this.shadowProjector)
            {
                this.shadowProjector.enabled = value;
            }
        }
    }

	void Release()
    {
        this.nakedBody.Clear();
        this.wornBody.Clear();
        this.numberMaterials.Clear();
        this.textMaker.Clear();
		if (null != this.catlog)
		{
			this.catlog.Clear();
			this.catlog = null;
		}
    }

	public void Wear(GameObject source, PARTS_TYPE type)
    {
        this.AddParts(source, type);    
    }

	public void AttachHelmet(GameObject source)
	{
        HelmatObj = GameObject.Instantiate(source);
        HelmatObj.transform.parent = helmetTransform;
        HelmatObj.transform.localPosition = source.transform.localPosition;
    }

	public void RemoveWorn(PARTS_TYPE type)
	{
        if (false == this.wornBody.ContainsKey(type))
        {
            return;
        }

		this.wornBody[type].transform.parent = null;                                    // 부모와 연결 끊기
        GameObject.DestroyObject(this.wornBody[type].transform.gameObject);				// GameObject 파괴
        this.wornBody.Remove(type);														// 파괴한 것 제거
        if (type == PARTS_TYPE.BODY)													// BODY 일 경우
        {
            this.numberMaterials.Clear();												// 번호판도 제거
        }
        this.nakedBody[type].gameObject.SetActive(true);								// 다시 출력
	}

    void AddParts(GameObject source, PARTS_TYPE type)
    {
        // Removing first keeps at most one worn part per type and restores the bare part before it
        // is hidden again at the end.
        this.RemoveWorn(type);
        GameObject target = new GameObject(source.name);								// source GameObject 추가
        target.transform.parent = gameObject.transform;                                 // 부모 본 설정
        target.transform.localPosition = source.transform.localPosition;
        target.transform.localRotation = source.transform.localRotation;
        target.transform.localScale = source.transform.localScale;

        SkinnedMeshRenderer[] smrs = source.GetComponentsInChildren<SkinnedMeshRenderer>();             // SkinnedMeshRender 취득
        foreach (var smr in smrs)
        {
            var copyResult = this.AddSkinnedMeshRenderer(smr, target);
            // Renderer.material gives the copy its own material instance, so later texture changes
            // in ApplyNumberTexture do not reach the source's shared material.
            if (copyResult.name.Contains("Number"))                                     // 추가된 오브젝트의 이름이 Number 를 포함하고 있다면
            {
                this.numberMaterials.Add(copyResult.material);                          // 번호용 Material 에 추가
            }
        }

        this.wornBody[type] = target.transform;											// 추가된 부분
        this.nakedBody[type].gameObject.SetActive(false);
    }

    SkinnedMeshRenderer AddSkinnedMeshRenderer(SkinnedMeshRenderer source, GameObject parent)
    {
        var child = NGUITools.AddChild(parent);
        child.name = source.name;														// 출처 이름

        var copy = child.AddComponent<SkinnedMeshRenderer>();							// 대상을 추가하고 SkinnedMeshRenderer 취득
        copy.sharedMesh = source.sharedMesh;
        copy.sharedMaterials = source.sharedMaterials;
        copy.updateWhenOffscreen = source.updateWhenOffscreen;
        // Bones are matched by name: a source bone named X maps to this avatar's transform named
        // X, or null when the avatar has none.
        copy.bones = this.TranslateTransforms(source.bones, this.catlog);				// 출처에 설정된 Bone 을 갈아 엎는다
        copy.rootBone = this.catlog.Find(source.rootBone.name);							// 출처의 최상위 Parent (__root__) 를 가져온다.   

        return copy;
    }

    Transform[] TranslateTransforms(Transform[] sources, TransformCatalog transformCatalog)
    {
        // The array is as long as the source bone list, matching the mesh bind poses.
        var destinations = new Transform[sources.Length];

        for (int i = 0; i < sources.Length; i++)
        {
            destinations[i] = catlog.Find(sources[i].name);
        }

        return destinations;
    }

    /// <summary>
    /// Looks only at direct children of this object, unlike the catalog, which covers the whole
    /// hierarchy.
    /// </summary>
    public Transform FindNakedParts(string name)
    {
        return gameObject.transform.Find(name);
    }

	public void ApplyNumberTexture(string number, TeamOrigin teamOrigin, HomeAway homeAway)
	{
        // With no number renderers worn there is nothing to paint, so the texture maker is left
        // untouched.
        if(0 == this.numberMaterials.Count)
        {
            return;
        }

        this.textMaker.Clear();                                                         // 임시 번호 패치 초기화
        // The first number material serves as the template; the single resulting texture is then
        // shared by every number material.
        this.textMaker.MakeTexture(                                                     // 임시 번호 패치 설정
			numberMaterials[0], number, teamOrigin, homeAway);
        foreach(var m in this.numberMaterials)
        {
            m.SetTexture("_MainTex", this.textMaker.TextTexture);					// 각 Material 에 임시 텍스쳐 적용
        }
	}

	public GameObject GetBodyParts()
	{
		if (wornBody.ContainsKey(PARTS_TYPE.BODY))
		{
			return wornBody[PARTS_TYPE.BODY].gameObject;
		}
		return null;
	}

	public GameObject GetPart(PARTS_TYPE type)
	{
		if (wornBody.ContainsKey(type))
		{
			return wornBody[type].gameObject;
		}
		return null;
	}
}
