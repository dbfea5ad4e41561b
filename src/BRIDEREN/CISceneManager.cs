/*
 * Shows a timed sequence of panels and then loads the Intro scene. Start clears local pushes and
 * hides each queued panel under Camera/Panel. ShowQueuedCI then activates the head of the queue,
 * removes it and calls itself again one second later, and loads Intro once the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace BRIDEREN
{
    public class CISceneManager : MonoBehaviour
    {
        private enum CIState
        {
            NONE,
            VALVADOR,
            GALLEREX
        }

        private CIState state = CIState.NONE;

        private GameObject currentCIStateObject = null;

        private GameObject prevCIStateObject = null;

        /// <summary>
        /// With only GALLEREX queued, it is shown at startup and Intro loads one second later.
        /// </summary>
        private readonly List<CIState> ciStateQueue = new List<CIState> { CIState.GALLEREX, };

        private void Start()
        {
            LocalPushManager.ClearLocalPush();
            for (var i = 0; i < ciStateQueue.Count; ++i)
            {
                var state = transform.Find(string.Format("Camera/Panel/{0}", ciStateQueue[i]));
                if (state != null)
                {
                    state.gameObject.SetActive(false);
                }
            }

            ShowQueuedCI();
        }
        
        private void ShowQueuedCI()
        {
            if(ciStateQueue.Count > 0)
            {
                var state = transform.Find(string.Format("Camera/Panel/{0}", ciStateQueue[0]));
                if (state != null)
                {
                    state.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogErrorFormat("There is no ci state object : {0}", ciStateQueue[0]);
                }
                ciStateQueue.RemoveAt(0);
                // Invoke looks the method up by name, so renaming ShowQueuedCI stops the repeat.
                Invoke("ShowQueuedCI", 1f);
            }
            else
            {
                SceneManager.LoadScene("Intro");
            }
        }
    }
}
