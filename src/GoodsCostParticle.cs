/*
 * Plays the EffectManager's effect after setting the burst count of its "useball" particle system
 * to the ball cost.
 */
using UnityEngine;

/// <summary>
/// グッズ消費時のパーティクル再生を管理するクラス
/// </summary>
[RequireComponent(typeof(EffectManager))]
public class GoodsCostParticle : MonoBehaviour {

    EffectManager effectManager;

    void Start() {
        effectManager = GetComponent<EffectManager>();
    }

    /// <summary>
    /// スタメン保存時のパーティクルエフェクト
    /// </summary>
    /// <param name="ballCost">保存に必要だったAIボール</param>
    public void PlayBallParticleEffect(int ballCost)
    {
        // A burst at 0.1 seconds emitting ballCost particles; a cost of 5 emits 5.
        var burst = new ParticleSystem.Burst(0.1f, (float)ballCost);
        var ps = effectManager.EffectObj.transform.Find("useball").GetComponent<ParticleSystem>();
        if (ps != null)
        {
            ps.emission.SetBurst(0, burst);
        }
        effectManager.Set(true);
    }
}
