// Stand-in for the shadow-projector plug-in's ShadowProjector component (a blob shadow under the ball
// and the players): it holds its size and draws nothing. Written from the project's callers.
using UnityEngine;

public class ShadowProjector : MonoBehaviour
{
	public float ShadowSize = 1f;
}
