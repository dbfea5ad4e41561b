/*
 * Contract to load an atlas page's texture from a path and to unload a texture object later.
 */
namespace Spine
{
	public interface TextureLoader
	{
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}
}
