/*
 * Tuning values for the home run derby simulation, set by field initializers; Load builds an
 * instance from a JSON text asset, whose matching keys replace those defaults.
 */
using UnityEngine;

namespace BRIDEREN
{
	public class HomerunDerbyProperty
	{
		public float directionRange = 10;
		public float velocityRange = 5;
		public float perfectAngle = 27f;

		/// <summary>
		/// Each default array holds three entries; arrays loaded from JSON can have another length.
		/// </summary>
		public float[] timings = new float[3] { -1f, 0f, 1f };
		public float[] directions = new float[3] { -50f, -15f, 50f };
		public float[] velocityPenalties = new float[3] { -4f, 0f, -10f };
		public float[] angleRanges = new float[3] { 50f, 10f, 50f };
		public float[] abilities = new float[3] { -60f, 0f, 60f };
		public float[] velocities = new float[3] { 151f, 161f, 171f };
		public float[] angleRangeFactors = new float[3] { 1f, 0.8f, 0.6f };
		public float[] angles = new float[3] { -40f, 0f, 80f };
		public float[] velocityAdjusts = new float[3] { -110f, 10f, -20f };

		/// <summary>
		/// Returns a new instance on every call; nothing is cached.
		/// </summary>
		public static HomerunDerbyProperty Load()
		{
			var property = "TextAsset/Simulation/homerunDerbyProps";
			return Valvador.LitJson.JsonMapper.ToObject<HomerunDerbyProperty>(Valvador.SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadString(property));
		}
	}
}
