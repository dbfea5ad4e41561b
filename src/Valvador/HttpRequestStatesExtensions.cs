/*
 * Classifies a request state as finished: Done and any state ordered after it count as final.
 */
namespace Valvador
{
    public static class HttpRequestStatesExtensions
    {
        public static bool IsFinal(this HttpRequestStates state)
        {
            return state >= HttpRequestStates.Done;
        }

        public static bool IsDone(this HttpRequestStates state)
        {
            return state == HttpRequestStates.Done;
        }
    }
}
