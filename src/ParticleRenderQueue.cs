/*
 * Sets the render queue of a particle effect so it draws behind, level with or in front of NGUI
 * content. When enabled with isUse set, a coroutine first finds a descendant sharing this object's
 * name. It then waits until the target widget or panel has draw calls and derives a queue from
 * them, with a widget taking priority over a panel. The value goes to every material of the
 * effect's particle renderers and, if isFindMesh is on, its mesh renderers.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(EffectManager))]
public class ParticleRenderQueue : MonoBehaviour
{
	// 적용 범위
	public enum RenderQueueLevel
	{
		/// <summary>
		/// Offset from the widget's draw call: Back is one less, Same is equal, Front is one more.
		/// </summary>
		Back = 0,
		Same,
		Front,
	}
	/// <summary>
	/// For panels, Highest goes above the highest draw call and Lowest below the lowest.
	/// </summary>
	public enum RenderQueueLevelForPanel
	{
		Highest = 0,
		Lowest,
	}
	
	// UIWidget 조정
	[Header("UIWidget Settings")]
	[SerializeField] UIWidget uiWidget;				// 최우선 선위치, if 값이 있다면 일단 UIWidget이 목적
	
	// UIPanel 조정
	[Header("UIPanel Settings - UIWidget 값이 셋팅되어 있으면 UIPanel 설정 무시")]
	[SerializeField] UIPanel uiPanel;
	[SerializeField] RenderQueueLevelForPanel renderQueueLv = RenderQueueLevelForPanel.Highest;		// 조절 범위
	
	// etc
	[SerializeField] bool isUse = false;		// uiPanel, uiWidget이 설정되었어도 렌더큐 설정을 할지에 대해서
	[SerializeField] RenderQueueLevel renderQueue = RenderQueueLevel.Same;		// 조절 범위

	// SerializeFields
	[Header("공통")]
	[SerializeField] bool isFindMesh = true;
	
	// Class field
	private GameObject effect = null;					//이펙트 오브젝트 ( 자신 하위 )
	
	void OnEnable()
	{
        // Nothing runs unless isUse is set, and at most one coroutine starts.
        if (isUse && null != uiWidget)
        {
			StartCoroutine(WidgetRenderQueue());
		}
		else if (isUse && null != uiPanel)
        {
            StartCoroutine(PanelRenderQueue());
		}
	}
	
    /// <summary>
    /// GetComponentsInChildren includes this transform, so a length above 1 means a child exists;
    /// until then it waits a frame. After one search it ends either way, leaving effect null if no
    /// descendant has this object's name.
    /// </summary>
    IEnumerator FindGameObject() {
        while (true) {
            var findResult = GetComponentsInChildren<Transform>();
            if (findResult != null && 1 < findResult.Length) {
                for (int i = 0; i < findResult.Length; ++i) {
                    if (!gameObject.GetInstanceID().Equals(findResult[i].gameObject.GetInstanceID()) && findResult[i].name.Equals(gameObject.name)) {
                        effect = findResult[i].gameObject;
                        break;
                    }
                }
                
                if (null != effect) {
                    break;
                }
                yield break;
            }
            
            yield return null;
        }
    }
	
	IEnumerator WidgetRenderQueue ()
	{
		yield return StartCoroutine(FindGameObject());
		
        // The widget's draw call may not exist yet, so this waits frame by frame.
        while (null == uiWidget.drawCall)
		{
			yield return null;
		}
		
		int renderQueue = 0;
		switch (this.renderQueue)
		{
			case RenderQueueLevel.Back :
				// Example: a draw call queue of 3000 gives 2999, 3000 or 3001.
				renderQueue = uiWidget.drawCall.renderQueue - 1;
				break;
			case RenderQueueLevel.Same :
				renderQueue = uiWidget.drawCall.renderQueue;
				break;
			case RenderQueueLevel.Front :
				renderQueue = uiWidget.drawCall.renderQueue + 1;
				break;
		}
		
		SetRenderQueueLevel(renderQueue);
	}
	
	IEnumerator PanelRenderQueue ()
	{
		yield return StartCoroutine(FindGameObject());
		
        while (null == uiPanel.drawCalls)
		{
			yield return null;
		}
        
		// An empty list is waited out frame by frame so the loop below always has a draw call.
		while (uiPanel.drawCalls.Count <= 0)
		{
            yield return null;
		}
		
		// The start values let the first draw call always win: 0 for the maximum search,
		// int.MaxValue for the minimum.
		int renderQueue = RenderQueueLevelForPanel.Lowest.Equals(renderQueueLv) ? int.MaxValue : 0;
		for (int i = 0; i < uiPanel.drawCalls.Count; ++i)
		{
			switch (renderQueueLv)
			{
				case RenderQueueLevelForPanel.Highest :
					if (renderQueue < uiPanel.drawCalls[i].renderQueue)
					{
						renderQueue = uiPanel.drawCalls[i].renderQueue;
					}
                    break;
				case RenderQueueLevelForPanel.Lowest :
					if (renderQueue > uiPanel.drawCalls[i].renderQueue)
					{
						renderQueue = uiPanel.drawCalls[i].renderQueue;
					}
                    break;
				default :
					yield break;
			}
		}
		
		// Example: draw calls at 3000 and 3002 give 3003 for Highest and 2999 for Lowest.
		switch (renderQueueLv)
		{
			case RenderQueueLevelForPanel.Highest :
				renderQueue++;
				break;
			case RenderQueueLevelForPanel.Lowest :
				renderQueue--;
				break;
		}
		
		SetRenderQueueLevel(renderQueue);
	}
	
	void SetRenderQueueLevel (int renderQueue)
	{
        if (null == effect) {
            return;
        }
        
		// Renderer.materials returns this renderer's own material instances, so shared materials
		// used elsewhere keep their queue.
		var renderer = effect.GetComponentsInChildren<ParticleSystemRenderer>(true);
		if (renderer != null)
		{
			for (int i = 0; i < renderer.Length; ++i)
			{
				if (renderer[i].materials != null)
				{
					for (int j = 0; j < renderer[i].materials.Length; ++j)
					{
						renderer[i].materials[j].renderQueue = renderQueue;
					}
				}
			}
		}

		// MeshRenderer
		if (isFindMesh)
		{
			var mesh = effect.GetComponentsInChildren<MeshRenderer>(true);
			if (mesh != null)
			{
				for (int i = 0; i < mesh.Length; ++i)
				{
					// 별도의 색상 변경이 필요 없고 일정하게만 하는 것이라
					// MeshRenderer 컴포넌트가 멀티 머터리얼일수 있기에 모든 머터리얼에 renderQueue값을 셋팅합니다.
					if (mesh[i].materials != null)
					{
						for (int j = 0; j < mesh[i].materials.Length; ++j)
						{
							mesh[i].materials[j].renderQueue = renderQueue;
						}
					}
				}
			}
		}
	}
}
