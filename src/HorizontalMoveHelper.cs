/*
 * Lets a single-line label be dragged sideways when it is wider than its panel. Dragging is on
 * only while the label overflows; the label first shifts left by the overflow and returns to its
 * saved position once it fits again.
 */
using UnityEngine;
using Valvador;

/// <summary>
/// 가로 움직임 전용
/// </summary>
public class HorizontalMoveHelper : MonoBehaviour
{
    [SerializeField]
    private UIDragObject dragObject;
    [SerializeField]
    private UILabel contentRect;
    [SerializeField]
    private UIPanel panelRegion;

    private Vector3 savedPosition = Vector3.zero;
    private Vector3 beforeLabelSize = Vector3.zero;

    private bool isFirstInc = true;

    private void Awake()
    {
        // The label's starting position is captured once and used as its rest position.
        savedPosition = contentRect.transform.localPosition;
    }

    private void LateUpdate()
    {
        if(null == dragObject || 
            null == contentRect || 
            null == panelRegion)
        {
            return;
        }

        var viewSize = panelRegion.GetViewSize();
        var labelSize = contentRect.localSize;

        //넘쳐나면 드래그 발생
        dragObject.enabled = viewSize.x < labelSize.x;

        if (dragObject.enabled)
        {
            // On the first overflow the label moves left by the overflow: a view 200 wide and a
            // label 300 wide shift it 100 to the left.
            if (isFirstInc)
            {
                //오른족 정렬 후 드래그 시작
                contentRect.transform.localPosition = savedPosition + (Vector3.right * (viewSize.x - labelSize.x));
                isFirstInc = false;
                beforeLabelSize = labelSize;
            }
            //뒤늦게 labelSize를 가져오는 경우가 있어 size체크
            else if (!beforeLabelSize.Equals(labelSize))
            {
                var targetPos = contentRect.transform.localPosition;
                // If the label later grows, the extra width is also taken off x: growing from 300
                // to 350 moves it another 50 to the left.
                targetPos.x += (beforeLabelSize.x - labelSize.x);

                contentRect.transform.localPosition = targetPos;
                beforeLabelSize = labelSize;
            }
        }
        else
        {
            // The reset happens only when x differs, so isFirstInc is re-armed once each time the
            // label fits again.
            if(!savedPosition.x.Equals(contentRect.transform.localPosition.x))
            {
                //원위치 리셋
                contentRect.transform.localPosition = savedPosition;
                isFirstInc = true;
            }
        }


    }
}
