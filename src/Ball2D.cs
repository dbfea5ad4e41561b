using UnityEngine;

public class Ball2D : MonoBehaviour
{
}
