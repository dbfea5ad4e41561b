using UnityEngine;

namespace BRIDEREN.Ingame
{
    public class ShakeCamera : MonoBehaviour
    {
    }
}
