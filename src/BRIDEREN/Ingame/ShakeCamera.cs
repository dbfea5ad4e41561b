/*
 * Jitters the camera each frame by a random offset of up to intensity on each axis around
 * OriginalTrans, then puts it exactly back once the shake runs out.
 */
using UnityEngine;

namespace BRIDEREN.Ingame
{
    /// <summary>
    /// Shakes this camera around OriginalTrans: DoShake starts at shakeIntensity, which falls by
    /// shakeDecay each frame.
    /// </summary>
    public class ShakeCamera : MonoBehaviour
    {
        public Transform OriginalTrans;
        public float shakeIntensity = 0.1f;
        public float shakeDecay = 0.01f;

        private float intensity;

        public void DoShake()
        {
            intensity = shakeIntensity;
        }

        void Update()
        {
            if (intensity <= 0f || OriginalTrans == null)
            {
                return;
            }
            transform.position = OriginalTrans.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * intensity;
            // Decay is per frame, not per second. With the defaults of 0.1 and 0.01 the shake
            // lasts about ten frames at any frame rate.
            intensity -= shakeDecay;
            if (intensity <= 0f)
            {
                transform.position = OriginalTrans.position;
            }
        }
    }
}
