using UnityEngine;

public class Fielder2D : MonoBehaviour
{
}
