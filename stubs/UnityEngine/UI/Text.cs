// Stand-in for the Unity engine (UnityEngine.UI): Text, a holder of its string (nothing is drawn). Written from the project's callers.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public virtual string text { get; set; } = "";
    }
}
