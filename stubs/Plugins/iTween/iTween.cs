// Stand-in for iTween: RotateTo adds an iTween component to the target that turns its Euler angles to
// the given values over "time" seconds (after "delay") on the engine's frames, eased by "easetype",
// and removes itself at the end value. Written from the project's callers.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		linear
	}

	const float DefaultTime = 1f;

	Vector3 from, to;
	float time, delay, elapsed;
	EaseType easeType;
	bool started;

	/// <summary>
	/// Keys (any case): "x", "y", "z" (degrees; a missing axis keeps its angle), "time", "delay",
	/// "easetype" (an EaseType or its name). Angles run linearly, so -1800 makes five full turns.
	/// </summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.time = DefaultTime;
		tween.easeType = EaseType.linear;
		Vector3 angles = target.transform.eulerAngles;
		tween.to = angles;
		foreach (DictionaryEntry arg in args)
		{
			switch (arg.Key.ToString().ToLowerInvariant())
			{
				case "x": tween.to.x = System.Convert.ToSingle(arg.Value); break;
				case "y": tween.to.y = System.Convert.ToSingle(arg.Value); break;
				case "z": tween.to.z = System.Convert.ToSingle(arg.Value); break;
				case "time": tween.time = System.Convert.ToSingle(arg.Value); break;
				case "delay": tween.delay = System.Convert.ToSingle(arg.Value); break;
				case "easetype":
					tween.easeType = arg.Value is EaseType ? (EaseType)arg.Value
						: (EaseType)System.Enum.Parse(typeof(EaseType), arg.Value.ToString(), true);
					break;
			}
		}
	}

	void Update()
	{
		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			return;
		}
		if (!started)
		{
			started = true;
			from = transform.eulerAngles;
		}
		elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		transform.eulerAngles = Vector3.LerpUnclamped(from, to, Ease(t));
		if (t >= 1f)
		{
			transform.eulerAngles = to;
			Destroy(this);
		}
	}

	float Ease(float t)
	{
		switch (easeType)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			default: return t;
		}
	}
}
