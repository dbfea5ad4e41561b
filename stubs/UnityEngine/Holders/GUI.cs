// Stand-in for the Unity engine (UnityEngine): GUI, the immediate-mode GUI (nothing is drawn or clicked), and GUIUtility's clipboard. Written from the project's callers.
namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>Never clicked.</summary>
        public static bool Button(Rect position, string text) => false;
    }

    public static class GUIUtility
    {
        /// <summary>The system clipboard, kept in memory.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
