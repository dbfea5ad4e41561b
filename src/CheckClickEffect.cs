using UnityEngine;

/// <summary>
/// EffectManager에서 머티리얼 렌더큐를 조정하기 위한 작업
/// 클릭시 이펙트를 보여주게 되면 해당 작업을 수행함
/// </summary>
public class CheckClickEffect : MonoBehaviour
{
    /// <summary>
    /// This class holds no state or logic; only its presence on an object can matter.
    /// </summary>
    public CheckClickEffect()
    { }

}
