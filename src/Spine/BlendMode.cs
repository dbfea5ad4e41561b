/*
 * Four colour blending modes for rendering; Normal is 0 and so the default value.
 */
namespace Spine
{
	public enum BlendMode
	{
		Normal,
		Additive,
		Multiply,
		Screen
	}
}
