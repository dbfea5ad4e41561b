/*
 * Offsets the object's local x by the negative center of its widgets' relative bounds, keeps y and
 * zeroes z, on enable, on Recenter, or from Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CenterAlign : MonoBehaviour
{
	public bool RecenterOnUpdate;
	public float ContinuesUpdateDuration;

	public void Recenter()
	{
		Center();
	}

	private void OnEnable()
	{
		Center();
	}

	private void Update()
	{
		if (RecenterOnUpdate || ContinuesUpdateDuration > 0f)
		{
			// The flag is one-shot: clearing it means one extra recenter, while
			// ContinuesUpdateDuration keeps recentering until it counts down past zero.
			RecenterOnUpdate = false;
			Center();
			ContinuesUpdateDuration -= Time.deltaTime;
		}
	}

	private void Center()
	{
		var bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		transform.localPosition = new Vector3(-bounds.center.x, transform.localPosition.y, 0f);
	}
}
