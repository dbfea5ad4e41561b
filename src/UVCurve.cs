/*
 * Scrolls a renderer's texture offset over time. Each LateUpdate samples curveU and curveV at the
 * seconds elapsed since Start, or since re-enable when replayOnEnable is set. It then writes the
 * pair to the chosen texture slot of every material on the renderer.
 */
using System;
using UnityEngine;

public class UVCurve : MonoBehaviour {

	public TargetTexture m_targetTexture = TargetTexture.Main;
	public AnimationCurve curveU;
	public AnimationCurve curveV;

	public bool m_randomStartTime = false;
	public bool replayOnEnable = false;


	public enum TargetTexture
	{
		Main,
		Sub,
		Mask,
		Flow,
		Distortion,
	}
	public static string GetTargetTextureName (TargetTexture targetTexture)
	{
		switch (targetTexture)
		{
		case TargetTexture.Main:
			return "_MainTex";
		case TargetTexture.Sub:
			return "_SubTex";
		case TargetTexture.Mask:
			return "_MaskTex";
		case TargetTexture.Flow:
			return "_FlowTex";
		case TargetTexture.Distortion:
			return "_DistortionTex";
		}
		return "_MainTex";
	}




	// *** Memory

	protected Renderer mRenderer ;
	protected float mStartTime	;
	protected Vector2 resultVector = Vector2.zero;

	void Start ()
	{
		mRenderer = GetComponent<Renderer>();
		mStartTime = Time.time;
		if(m_randomStartTime)
		{
			// Shifts the clock back by up to one second so the curves begin partway in; for
			// example, a random value of 0.4 makes the first evaluation happen near t=0.4.
			mStartTime -= UnityEngine.Random.value;
		}

	}

	void OnEnable()
	{
		if(replayOnEnable){
			mStartTime = Time.time;
		}
	}




	void LateUpdate ()
	{
		// Elapsed seconds since the start point; each curve's wrap mode decides what is returned
		// past its last key.
		float currentTime = Time.time - mStartTime;

		float resultU =  curveU.Evaluate(currentTime);
		float resultV =  curveV.Evaluate(currentTime);

		resultVector.x = resultU;
		resultVector.y = resultV;

		if(m_targetTexture == TargetTexture.Main)
		{
			for (int i = 0 ; i < mRenderer.materials.Length; i++) {
				mRenderer.materials[i].mainTextureOffset = resultVector;
			}
				
		}
		else
		{
			for (int i = 0 ; i < mRenderer.materials.Length; i++) {
                mRenderer.materials[i].SetTextureOffset(GetTargetTextureName(m_targetTexture), resultVector);
            }
		}		
	}

}
