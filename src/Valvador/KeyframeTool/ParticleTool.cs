using UnityEngine;

namespace Valvador.KeyframeTool
{
    /// <summary>
    /// Plays or stops particle systems by slot index from keyframe events.
    /// </summary>
    public class ParticleTool : MonoBehaviour
    {
        public ParticleSystem[] particleSystems;

        /// <summary>
        /// Play 함수를 호출한다. <br/>
        /// 보통 keyframe.cs의 PLAY_PARTICLE주소로 설정해 사용한다
        /// </summary>
        /// <param name="index"></param>
        public void PlayParticle(int index)
        {
            // 사용하지 않는 인덱스가 들어와도 null참조가 발생하므로 해당 상황에서 null참조 방지
            // 예) 1번 Frame에 PlayParticle(0), PlayParticle(1)을 넣어두고, 
            //    다른 Clip을 재생해 PlayParticle(1)이 없는 상태에서 1번 Frame을 거치게 될 경우 null참조 발생
            if(particleSystems[index] != null)
            {
                // Play on an inactive object shows nothing, so the object is switched on first.
                if(!particleSystems[index].gameObject.activeSelf)
                    particleSystems[index].gameObject.SetActive(true);
                particleSystems[index].Play();
            }
        }
        /// <summary>
        /// Stop함수를 호출한다. <br/>
        /// 보통 keyframe.cs의 STOP_PARTICLE주소로 설정해 사용한다
        /// </summary>
        public void StopParticle(int index)
        {
            // An index past the array end throws, while empty slots are skipped.
            if(particleSystems[index] != null)
                particleSystems[index].Stop();
        }
    }
}
