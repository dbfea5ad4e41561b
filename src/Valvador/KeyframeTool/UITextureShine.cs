using UnityEngine;

namespace Valvador.KeyframeTool 
{
    /// <summary>
    /// Sweeps the _Progress value of this UITexture's draw call material along shineCurve,
    /// repeating after random pauses.
    /// </summary>
    public class UITextureShine : MonoBehaviour
    {
        /// <summary>
        /// Optimized 머테리얼 쉐이더의 progress값을 조작하는 커브
        /// </summary>
        public AnimationCurve shineCurve = new AnimationCurve(
            new Keyframe(0f, 0f), 
            new Keyframe(1f, 1f)
        );
        /// <summary>
        /// 시작 시 딜레이
        /// </summary>
        public float startDelay;
        public bool autoStart = true;
        /// <summary>
        /// 반복 횟수(-1: 무한 반복)
        /// </summary>
        [Tooltip("-1: Infinity")]
        public int loop = -1;
        /// <summary>
        /// 반복 사이의 최소 대기 시간
        /// </summary>
        public float intervalMin = 1f;
        /// <summary>
        /// 반복 사이의 최대 대기 시간
        /// </summary>
        public float intervalMax = 3f;
        /// <summary>
        /// MaterialInstance의 Progress 활성화 시간
        /// </summary>
        public float duration = 1f;
        
        private UITexture texture;
        /// <summary>
        /// Shader._Progress
        /// </summary>
        private int progressHash;
        private Material materialInstance;
        /// <summary>
        /// UITexture의 dynamicMaterial
        /// </summary>
        private Material MaterialInstance 
        { 
            // Read on every access because the draw call can be missing or rebuilt. While it is
            // null, progress writes are skipped.
            get 
            { 
                if(texture != null && texture.drawCall != null)
                {
                    return texture.drawCall.dynamicMaterial;
                }
                return null; 
            } 
        }
        /// <summary>
        /// 현재 시간
        /// </summary>
        private float curTime;
        /// <summary>
        /// 현재 시간에서 비교시킬 타겟 시간
        /// </summary>
        private float delay;
        private bool bPlay;
        /// <summary>
        /// 현재 반복 수
        /// </summary>
        private int curLoop;

        /// <summary>
        /// 이 오브젝트에 UITexture컴포넌트를 찾아 저장하고, Shader 프로퍼티 id를 저장
        /// </summary>
        void Awake()
        {
            texture = GetComponent<UITexture>();
            progressHash = Shader.PropertyToID("_Progress");
        }

        /// <summary>
        /// 오브젝트가 활성화 될 때 Reset함수로 초기화 시키고 Play함수 호출
        /// </summary>
        void OnEnable()
        {
            Reset();
            if(autoStart)
            {
                Play();
            }
        }

        /// <summary>
        /// 프로퍼티 색인자 _Progress를 활성화
        /// </summary>
        public void Play()
        {
            // Restarting puts progress back to the curve's start before the first delay.
            Reset();
            bPlay = true;
            delay = startDelay;
            curTime = 0f;
            curLoop = 0;
        }

        /// <summary>
        /// 프로퍼티 색인자 _Progress가 비활성화 되어있지 않으면, 비활성화 시키고
        /// shineCurve의 0지점으로 값을 고정
        /// </summary>
        void Reset()
        {
            bPlay = false;
            if(MaterialInstance != null)
                MaterialInstance.SetFloat(progressHash, shineCurve.Evaluate(0f));
        }

        /// <summary>
        /// 이 오브젝트가 활성화 되어있다고 가정하고, 
        /// 현재 시간이 타겟 시간에 도달하면 반복횟수를 1 증가 시키고 
        /// 설정한 반복 대기 시간에 따른 타겟 시간 결정
        /// 반복횟수에 도달하면 reset 호출
        /// </summary>
        void LateUpdate()
        {
            if(bPlay)
            {
                // During a delay t stays 0, holding the shine at the curve's start.
                float t = 0f;
                curTime += Time.deltaTime;
                if(curTime >= delay)
                {
                    float time = curTime - delay;
                    t = Mathf.Clamp01(time / duration);
                    // With startDelay 0.5 and duration 1, the first sweep runs from 0.5 s to 1.5
                    // s. The next sweep starts 1 to 3 s later.
                    if(t >= 1f)
                    {
                        curLoop += 1;
                        // Only a positive loop ends playback, so -1 and 0 both repeat forever.
                        if(loop > 0 && curLoop >= loop)
                        {
                            Reset();
                            return;
                        }
                        // This frame still writes the curve at t = 1 before the pause begins.
                        delay = Random.Range(intervalMin, intervalMax);
                        curTime = 0f;
                    }
                }
                if(MaterialInstance != null)
                {
                    MaterialInstance.SetFloat(progressHash, shineCurve.Evaluate(t));
                }
            }
        }
    }
}
