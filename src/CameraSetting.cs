/*
 * Copies the field of view, position and rotation of this object's transform onto a camera, each
 * one only if its flag is set.
 */
using UnityEngine;

public class CameraSetting : MonoBehaviour
{
	public bool managerView = false;
    public bool fov = true;
    public bool pos = true;
    public bool rot = true;
    public float fieldOfView = 30;

    public void ApplyTo(Camera cam)
    {
        if (fov)
            cam.fieldOfView = fieldOfView;
        if (pos)
            cam.transform.position = transform.position;
        if (rot)
            cam.transform.rotation = transform.rotation;
    }
}
