/*
 * Reports a horizontal drag on the first touch as a single Left or Right callback per drag, once
 * the touch's x delta reaches checkDelta; the flag bDragSendEvent blocks further callbacks until
 * the drag ends.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class TouchGesture : MonoBehaviour
    {
       public delegate void OnGestureDrag(GestureDirection dir);

        [SerializeField]
        private float checkDelta = 10.0f;
        private float delta;

        public OnGestureDrag onGestureDrag;

        private UICamera.MouseOrTouch touchInput;

        private bool bDragSendEvent;

        private void OnEnable()
        {
            this.bDragSendEvent = false;
        }

        private void Update()
        {
            this.touchInput = UICamera.GetTouch.Invoke(0, true);
            
            this.CheckGesture(); 
        }

        private void CheckGesture()
        {
            if (!this.bDragSendEvent && this.touchInput != null && this.touchInput.dragStarted)
            {
                this.delta = this.touchInput.delta.x;
                // With checkDelta 10, a delta of -12 calls back Left, 15 calls back Right, and 8
                // sends nothing yet.
                if (Mathf.Abs(this.delta) >= this.checkDelta)
                {
                    this.bDragSendEvent = true;
                    if (onGestureDrag != null)
                    {
                        onGestureDrag((this.delta < 0) ? GestureDirection.Left : GestureDirection.Right);
                    }

                }
            }

            // When the touch no longer drags anything, the flag clears so the next drag can report
            // again.
            if (this.bDragSendEvent && this.touchInput != null && this.touchInput.dragged == null)
            {
                this.bDragSendEvent = false;
            }
        }
    }
}
