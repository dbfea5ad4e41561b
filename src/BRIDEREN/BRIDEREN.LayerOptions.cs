using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// NanoBalls
    /// </summary>
    public class LayerOptions : MonoBehaviour
    {
        ///////////////////////////////////////////////////////////////////////
        // Field

        public bool Fadable = true;
    }
}
