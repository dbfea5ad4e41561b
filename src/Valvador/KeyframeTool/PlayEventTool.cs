/*
 * Invokes one inspector-configured UnityEvent chosen by array index, and ignores indices past the
 * end and empty slots.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Valvador.KeyframeTool
{
    public class PlayEventTool : MonoBehaviour
    {
        public UnityEvent[] events;
        public void PlayEvent(int index)
        {
            if(index < events.Length)
            {
                if(events[index] != null)
                    events[index].Invoke();
            }
        }
    }
}
