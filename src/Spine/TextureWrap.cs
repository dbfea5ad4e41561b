/*
 * Texture wrap modes; MirroredRepeat is 0 and so the default value.
 */
namespace Spine
{
	public enum TextureWrap
	{
		MirroredRepeat,
		ClampToEdge,
		Repeat
	}
}
