/*
 * Base for ground objects drawn in 2D: Initialize must run first to store the Ingame2D and call
 * the OnInitialize hook, because every Position assignment maps the 3D ground point through
 * Ingame.Ground into screen space.
 */
using UnityEngine;

public class IngameObject2D : MonoBehaviour
{
	Vector3 position;

	public Ingame2D Ingame { get; private set; }

	public bool IsVisible
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive(value);
		}
	}

	public Vector3 Position
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
			OnChangePosition(position);
		}
	}

	protected virtual void OnChangePosition(Vector3 pos)
	{
		transform.position = Ingame.Ground.To2DPosition(pos);
	}

	protected virtual void OnInitialize()
	{
	}

	public void Initialize(Ingame2D ingame)
	{
		Ingame = ingame;
		OnInitialize();
	}

	public virtual void Reset()
	{
	}
}
