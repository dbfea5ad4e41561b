// Stand-in for the shadow-projector plug-in's ProjectorShadowDummy component (the object whose layer
// says which projector draws a shadow): it holds nothing and draws nothing. Written from the project's callers.
using UnityEngine;

public class ProjectorShadowDummy : MonoBehaviour
{
}
