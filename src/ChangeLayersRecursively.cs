/*
 * Each time the object is enabled, it moves itself and all of its descendants onto the layer named
 * UI_3D.
 */
using UnityEngine;

public class ChangeLayersRecursively : MonoBehaviour
{
	void OnEnable()
	{
		ChangeLayers(transform, LayerMask.NameToLayer("UI_3D"));
	}

	void ChangeLayers(Transform trans, int layer)
	{
		trans.gameObject.layer = layer;
		foreach (Transform child in trans){
			ChangeLayers(child, layer);
		}
	}
}
