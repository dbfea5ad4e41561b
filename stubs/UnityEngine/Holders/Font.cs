// Stand-in for the Unity engine (UnityEngine): Font and CharacterInfo - no glyph is ever rasterised, so a font
// holds no characters. Written from the project's callers.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int index;
        public Vector2 uvTopLeft, uvTopRight, uvBottomLeft, uvBottomRight;
    }

    public sealed class Font : Object
    {
        public Material material { get; set; }
        public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];

        public void RequestCharactersInTexture(string characters, int size) { }
    }
}
