/*
 * Reassigns each shared material of the object's Renderer to the shader found under that
 * material's current shader name. This runs on wake and again whenever the A key is pressed.
 */
using UnityEngine;

[ RequireComponent( typeof(Renderer) ) ]
public class ShaderFix : MonoBehaviour
{
	void Awake()
	{
		FixShader();
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.A))
		{
			FixShader();
		}
	}

	public void FixShader()
	{
		Renderer renderer = GetComponent<Renderer>();
		foreach (Material mat in renderer.sharedMaterials)
			mat.shader = Shader.Find(mat.shader.name);
	}
}
