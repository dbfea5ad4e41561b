/*
 * Holds the look of one ball object: the normal or golden material, its size, its shadow and a
 * delayed trail. Awake records the starting scale, trail width and shadow size so that SetScale
 * can scale from those values rather than from the current ones. The static Current points at the
 * ball most recently enabled, and OnDestroy clears both static references when they point at this
 * ball. SetTrailVisible is the switch between ShowTrail and HideTrail, and the shadow is turned on
 * and off along with the trail.
 */
using UnityEngine;

namespace BRIDEREN.Ingame
{
	public class Ball : MonoBehaviour
	{
		public static Ball Current { get; private set; }

		public static Ball LastPitch { get; set; }

		[SerializeField] Material ballMaterial;
		[SerializeField] Material goldenBallMaterial;
		[SerializeField] ShadowProjector shadow;

		public GameObject BallTrailPrefab;
		public float BallTrailDelay = 0.06f;
		GameObject ballTrail;

		/// <summary>
		/// Finds the BallMover on first use and adds one if the object has none, so the property
		/// never returns null while the object exists.
		/// </summary>
		public BallMover Mover { get { if (mover == null) mover = GetComponent<BallMover>(); if (mover == null) mover = gameObject.AddComponent<BallMover>(); return mover; } }
		BallMover mover;
		Vector3 defaultScale = Vector3.one;
		float defaultTrailWidth = 0.05f;
		float shadowSize = 0.9f;

		void OnDestroy()
		{
			if (Current == this)
				Current = null;
			if (LastPitch == this)
				LastPitch = null;
		}
		
		void Awake()
		{
			defaultScale = transform.localScale;
			if (BallTrailPrefab != null)
			{
				// The trail is created once as a child at the ball's origin and starts inactive,
				// and its original width becomes the base for SetScale.
				ballTrail = Instantiate(BallTrailPrefab);
				ballTrail.transform.parent = transform;
				ballTrail.transform.localPosition = Vector3.zero;
				ballTrail.transform.localScale = Vector3.one;
				ballTrail.transform.localRotation = Quaternion.identity;
				ballTrail.SetActive(false);
				var trail = ballTrail.GetComponentInChildren<TrailRenderer>(true);
				if (trail != null)
					defaultTrailWidth = trail.widthMultiplier;
			}

			var s = GetComponent<ShadowProjector>();
			if (s != null)
				shadowSize = s.ShadowSize;
		}

		void OnEnable()
		{
			// The renderer follows the component's enabled state, so disabling this component
			// hides the ball without deactivating the object.
			GetComponent<MeshRenderer>().enabled = true;
			Current = this;
		}

		void OnDisable()
		{
			GetComponent<MeshRenderer>().enabled = false;
		}

		public void SetScale(float scale)
		{
			// The trail width grows with the square of the factor while the shadow size is divided
			// by it; for example a scale of 2 on the default values gives a trail width of 0.05 ×
			// 4 = 0.2 and a shadow size of 0.9 / 2 = 0.45.
			transform.localScale = defaultScale * scale;
			if (ballTrail != null)
				ballTrail.GetComponentInChildren<TrailRenderer>(true).widthMultiplier = defaultTrailWidth * scale * scale;
			var s = GetComponent<ShadowProjector>();
			if (s != null)
				s.ShadowSize = shadowSize / scale;
		}

		public void SetTrailVisible(bool visible)
		{
			// The coroutine is started by name so that HideTrail can stop it by name if the ball
			// is hidden before the delay runs out.
			if (visible)
				StartCoroutine("ShowTrail");
			else
				HideTrail();
		}

		public void ResetBallTrail()
		{
			// Clears particles and trails, including inactive ones, so the last segment of an
			// earlier flight is not drawn when the trail comes back.
			var particles = ballTrail.GetComponentsInChildren<ParticleSystem>(true);
			foreach (var particle in particles)
				particle.Clear();

			var trails = ballTrail.GetComponentsInChildren<TrailRenderer>(true);
			foreach (var trail in trails)
				trail.Clear();
		}

		System.Collections.IEnumerator ShowTrail()
		{
			if (ballTrail != null)
			{
				ResetBallTrail();
				SetEnableShadow(true);

				// The trail is kept inactive for BallTrailDelay seconds after the reset and then
				// turned on, while the shadow is shown at once.
				ballTrail.SetActive(false);
				
				yield return new WaitForSeconds(BallTrailDelay);
				ballTrail.SetActive(true);
			}
		}

		void HideTrail()
		{
			if (ballTrail != null)
			{
				ballTrail.SetActive(false);
				var trail = ballTrail.GetComponent<TrailRenderer>();
				if (trail != null)
					trail.Clear();
			}

			SetEnableShadow(false);

			StopCoroutine("ShowTrail");
		}

		public void SetBallMaterial(bool bGoldenBall = false)
		{
			gameObject.GetComponent<Renderer>().material = bGoldenBall ? goldenBallMaterial : ballMaterial;
		}

		void SetEnableShadow(bool bEnable)
		{
			shadow.enabled = bEnable;
		}
	}
}
