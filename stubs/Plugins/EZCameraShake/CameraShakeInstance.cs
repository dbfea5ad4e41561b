// Stand-in for EZ Camera Shake (namespace EZCameraShake; CameraUtilities is in src/EZCameraShake): one
// shake that fades in, then fades out, then goes Inactive. Each UpdateShake call advances it by the
// engine's Time.deltaTime and answers an offset made of Perlin noise. Written from the project's callers.
using UnityEngine;

namespace EZCameraShake
{
	public enum CameraShakeState
	{
		FadingIn,
		FadingOut,
		Inactive
	}

	public class CameraShakeInstance
	{
		readonly float fadeInTime, fadeOutTime;
		readonly float seed;
		float elapsed, tick;

		public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
		{
			Magnitude = magnitude;
			Roughness = roughness;
			this.fadeInTime = fadeInTime;
			this.fadeOutTime = fadeOutTime;
			seed = Random.Range(-100f, 100f);
			PositionInfluence = Vector3.one;
			RotationInfluence = Vector3.one;
		}

		public float Magnitude { get; set; }
		public float Roughness { get; set; }
		public Vector3 PositionInfluence { get; set; }
		public Vector3 RotationInfluence { get; set; }

		public CameraShakeState CurrentState
		{
			get
			{
				if (elapsed < fadeInTime) return CameraShakeState.FadingIn;
				if (elapsed < fadeInTime + fadeOutTime) return CameraShakeState.FadingOut;
				return CameraShakeState.Inactive;
			}
		}

		/// <summary>0 to 1: rises over the fade-in, falls over the fade-out.</summary>
		public float NormalizedFadeTime
		{
			get
			{
				if (elapsed < fadeInTime) return elapsed / fadeInTime;
				if (elapsed < fadeInTime + fadeOutTime) return 1f - (elapsed - fadeInTime) / fadeOutTime;
				return 0f;
			}
		}

		/// <summary>Noise in -1..1 per axis, scaled by Magnitude and the fade; Roughness is its speed.</summary>
		public Vector3 UpdateShake()
		{
			Vector3 offset = new Vector3(
				Mathf.PerlinNoise(tick, seed) - 0.5f,
				Mathf.PerlinNoise(seed, tick) - 0.5f,
				Mathf.PerlinNoise(tick + seed, tick - seed) - 0.5f) * 2f;
			float fade = NormalizedFadeTime;
			tick += Time.deltaTime * Roughness * fade;
			elapsed += Time.deltaTime;
			return offset * Magnitude * fade;
		}
	}
}
