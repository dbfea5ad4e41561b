using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvador.KeyframeTool
{
    /// <summary>
    /// Keeps particle materials drawn just above an NGUI widget by copying its draw call render
    /// queue plus addQueue every frame.
    /// </summary>
    public class ParticleDepth : MonoBehaviour
    {
        /// <summary>
        /// 동일한 패널에서 관리하는 UIWidget
        /// </summary>
        public UIWidget referenceWidget;
        /// <summary>
        /// referenceWidget의 렌더링 우선순위에 <br />
        /// 해당 값을 더해서 파티클 이펙트의 우선순위를 정한다
        /// </summary>
        public int addQueue = 1; // WARNING: This changes particle's render queue, and several particles does not support changed queue value.
        /// <summary>
        /// 활성화 상태의 자식 오브젝트 중 Renderer가 있으면 <br />
        /// 해당 머테리얼의 렌더링 우선순위를 설정한다
        /// </summary>
        public bool includeChildren = true;
        /// <summary>
        /// 자식 중 Renderer를 모두 가져와서 해당 머테리얼들을 기록한다
        /// </summary>
        private Renderer[] renders;
        /// <summary>
        /// 이전 렌더링 우선순위
        /// </summary>
        private int prevRenderQueue = 9000;
        /// <summary>
        /// 현재 렌더링 우선순위
        /// </summary>
        private int renderQueue;
        /// <summary>
        /// 활성화가 되면 코루틴을 시작해 우선순위 갱신, 변경을 하는 함수.
        /// </summary>
        private void OnEnable()
        {
            // With no reference widget there is no queue to follow, so the coroutine never starts.
            if(referenceWidget == null) return;
            StartCoroutine(StartRoutine());
        }

        /// <summary>
        /// referenceWidget가 설정되고, 해당 drawcall의 우선순위를 이펙트의 머테리얼에 적용하는 코루틴
        /// </summary>
        IEnumerator StartRoutine()
        {
            // Renderers are collected once per enable, so ones added later are not updated.
            renders = includeChildren ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
            prevRenderQueue = 9000;
            
            while(true)
            {
                // The draw call stays null until NGUI builds it for the panel, so wait for it.
                while(referenceWidget.drawCall == null)
                    yield return null;
                
                prevRenderQueue = renderQueue;
                renderQueue = referenceWidget.drawCall.renderQueue + addQueue;
                
                // Materials are written only when the queue changes. For example, draw call 3000
                // plus addQueue 1 gives 3001 once.
                if(renderQueue != prevRenderQueue)
                {
                    // 우선순위가 변경되었으면 
                    foreach(Renderer render in renders)
                        render.material.renderQueue = renderQueue;
                }
                    
                yield return null;
            }
        }
    }
}
