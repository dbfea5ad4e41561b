/*
 * Plays named camera shakes set up in the inspector. Play scales the chosen parameters, then gives
 * the shake to the running camerawork if there is one, or else runs the Shake coroutine on the
 * screen camera or the main camera. Shakes started while others run share the pose saved by the
 * first one, and Stop or OnDisable puts the camera back to that pose.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using BRIDEREN.Ingame;

public class IngameCameraShaker : MonoBehaviour
{
	[Serializable]
	public struct ShakeParameters
	{
		public float magnitude;
		public float roughness;
		public float fadeInTime;
		public float fadeOutTime;
	}

	[Serializable]
	public class Setting
	{
		public string name;
		public ShakeParameters param;
	}

	[SerializeField]
	UnityEngine.Vector3 positionInfluence = new UnityEngine.Vector3(0.15f, 0.15f, 0.15f);
	[SerializeField]
	UnityEngine.Vector3 rotationInfluence = new UnityEngine.Vector3(1f, 1f, 1f);

	[SerializeField]
	List<Setting> settings = new List<Setting>();

	Vector3 shakePosition;
	Vector3 shakeRotation;
	int activeShakes;

	public void Play(string shakerName, float duration = 0, float shakeFactor = 1f)
	{
		var setting = settings.Find(s => s.name == shakerName);
		if(setting != null)
		{
			ShakeParameters param = setting.param;
			if (duration > 0)
			{
				// Stretches both fades so that together they fill the duration; fades of 0.2 and
				// 0.3 with a duration of 1 give a factor of 2 and fades of 0.4 and 0.6.
				float factor = duration / (param.fadeInTime + param.fadeOutTime);
				param.fadeInTime *= factor;
				param.fadeOutTime *= factor;
			}

			param.magnitude *= shakeFactor;
			param.roughness *= shakeFactor;

			var cw = MgrIngame.Instance.Cameraworks.Current;
			// A running camerawork rewrites the camera every LateUpdate, so the shake is given to
			// it rather than applied here.
			if (cw != null)
				cw.Shake(CreateShakeInstance(param));
			else
				StartCoroutine("Shake", param);
		}
	}

	public void Stop()
	{
		StopCoroutine("Shake");
		if (activeShakes > 0)
		{
			transform.position = shakePosition;
			transform.eulerAngles = shakeRotation;
		}
		activeShakes = 0;
	}

	void OnDisable()
	{
		Stop();
	}

	public IEnumerator Shake(ShakeParameters parameters)
	{
		Transform transform = null;
        if (MgrIngame.Instance.IsScreenCameraActive)
		{
			transform = MgrIngame.Instance.ScreenCamera.transform;
		}
		else
		{
			transform = Camera.main.transform;
		}

		EZCameraShake.CameraShakeInstance shake = CreateShakeInstance(parameters);

		// Only the first of overlapping shakes saves the base pose, so each shake returns the
		// camera to the same pose.
		if (activeShakes == 0)
		{
			shakePosition = transform.position;
			shakeRotation = transform.eulerAngles;
		}
		activeShakes++;
		Vector3 position = shakePosition;
		Vector3 rotation = shakeRotation;
		while (shake.CurrentState != EZCameraShake.CameraShakeState.Inactive)
		{
			Vector3 posAddShake = EZCameraShake.CameraUtilities.MultiplyVectors(shake.UpdateShake(), shake.PositionInfluence);
			Vector3 rotAddShake = EZCameraShake.CameraUtilities.MultiplyVectors(shake.UpdateShake(), shake.RotationInfluence);

			transform.position = position + posAddShake;
			transform.eulerAngles = rotation + rotAddShake;

			yield return null;
		}
		transform.position = position;
		transform.eulerAngles = rotation;
		if (activeShakes > 0)
			activeShakes--;
	}

	public EZCameraShake.CameraShakeInstance CreateShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
	{
		// The fade times passed in are doubled here, so the 0.4 and 0.6 from Play become 0.8 and
		// 1.2.
		var shakeInstance = new EZCameraShake.CameraShakeInstance(magnitude, roughness, fadeInTime * 2f, fadeOutTime * 2f)
		{
			PositionInfluence = positionInfluence,
			RotationInfluence = rotationInfluence
		};
		return shakeInstance;
	}

	public EZCameraShake.CameraShakeInstance CreateShakeInstance(ShakeParameters parameters)
	{
		return CreateShakeInstance(parameters.magnitude, parameters.roughness, parameters.fadeInTime, parameters.fadeOutTime);
	}
}
