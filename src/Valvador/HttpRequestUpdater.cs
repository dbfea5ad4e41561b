/*
 * Persistent MonoBehaviour that runs request-driving enumerators as Unity coroutines. It is kept
 * alive across scene loads so running requests continue.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Valvador
{
    public class HttpRequestUpdater : SingletonMonoBehaviour<HttpRequestUpdater>
    {
        protected override void OnAwakeSingleton()
        {
            //破棄しないよ
            DontDestroyOnLoad(this);
        }

        public void UpdateState(HttpRequest request, IEnumerator enumerator)
        {
            // The coroutine is owned by this object, so it stops only if this object is destroyed
            // or the coroutine finishes.
            StartCoroutine(enumerator);
        }
    }
}
