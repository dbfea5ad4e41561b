/*
 * Stretches line sprites between pairs of points so they form the segments of a graph; Init or the
 * Inspector supplies the list and RenderLine fits every segment.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderLineGraph : MonoBehaviour
{
	[System.Serializable]
	public struct GraphConfiguration
	{
		public Transform startPoint;
		public Transform endPoint;
		public UISprite line;
	}

	public List<GraphConfiguration> graphConfigurations;

	private bool isMove;

	public void Init(List<GraphConfiguration> graphConfig)
	{
		graphConfigurations = graphConfig;
	}

	public void RenderLine()
	{
		if (graphConfigurations == null)
		{
			Debug.LogError("Need GraphConfigurations Set");
			return;
		}

		for (int i = 0; i < graphConfigurations.Count; i++)
		{
			// Local positions are used as they are, so the points and the line must share one
			// parent space.
			SetLine(graphConfigurations[i].startPoint.localPosition, graphConfigurations[i].endPoint.localPosition, graphConfigurations[i].line);
		}
	}

	private void SetLine(Vector3 startPos, Vector3 endPos, UISprite line)
	{
		// Inactive lines are left untouched.
		if (!line.gameObject.activeInHierarchy)
		{
			return;
		}

		// From (0,0) to (30,40) the line is centered at (15,20), rotated about 53.13 degrees and
		// given width 50; the distance is truncated to an int.
		float radian = Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x);
		float angle = radian * 180 / Mathf.PI;

		line.transform.localPosition = new Vector3((endPos.x + startPos.x) / 2, (endPos.y + startPos.y) / 2, 0);
		line.transform.localEulerAngles = new Vector3(0, 0, angle);
		line.GetComponent<UISprite>().width = GetDistance(startPos, endPos);
	}

	private int GetDistance(Vector3 startPos, Vector3 endPos)
	{
		float x = endPos.x - startPos.x;
		float y = endPos.y - startPos.y;
		return (int)Mathf.Sqrt(Mathf.Pow(x,2) + Mathf.Pow(y,2));
	}
}
