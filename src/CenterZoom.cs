using UnityEngine;
using EZGUI.PanelFramework;
using UnityEngine.Events;

public class CenterZoom : MonoBehaviour
{
    // Scroll view
    public UIScrollView scrollView;

    // Item settings
    public Vector3 NormalScale;
    public Vector3 ZoomedScale;
    public float threshold;

    private Vector3 center;

    /// <summary>
    /// Function to call when an item is in center
    /// </summary>
    /// <param name="obj"></param>
    public delegate void OnCenter(GameObject obj);
    public OnCenter onCenter;

    /// <summary>
    /// Function to call when an item is moving away from center
    /// </summary>
    public delegate void OutCenter();
    public OutCenter outCenter;

    private bool inCenter;

	/// <summary>
	/// center is the panel's local position with x and y cleared, turned into world space, so only
	/// the panel's z is kept.
	/// </summary>
	void Start ()
	{
		if (scrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}

		// Without a panel, center stays at the zero vector.
		if (scrollView.panel == null) return;
			
		Transform t = scrollView.panel.cachedTransform;
		center = t.localPosition;
		center.x = 0f;
		center.y = 0f;
		center = t.parent.TransformPoint(center);
        inCenter = false;
    }

    void Update ()
	{
		
		//Calculate current position + scroll velocity with respect to center.
		Vector3 currentPosition = center - scrollView.currentMomentum * (scrollView.momentumAmount * 0.1f);
        // This is a squared distance, so threshold is compared in squared world units.
        float distance = Vector3.SqrMagnitude(transform.position - currentPosition);
        float magnitudeOffset = 0.25f;
        // Example with threshold 1.25: thresholdOffset is 1. A squared distance of 0.25 gives
        // factor 1 (full zoom), and 1.25 or more gives 0 (normal scale). Zero distance gives 1.25,
        // which scales past ZoomedScale.
        distance = Mathf.Min(distance, threshold) - magnitudeOffset;
        float thresholdOffset = threshold - magnitudeOffset;
        float factor = (thresholdOffset - distance) / thresholdOffset;
		Vector3 zoomScale = NormalScale + ((ZoomedScale - NormalScale) * factor) ;
		transform.localScale = zoomScale;
        //If factor is more than a threshold, trigger an event
        if (factor >= 0.8f && !inCenter)
        {
            inCenter = true;
            if (onCenter != null)
            {
                onCenter(this.gameObject);
            }
        }
        else if (factor < 0.2f && inCenter)
        {
            inCenter = false;
            if (outCenter != null)
            {
                outCenter();
            }
        }
    }
}
