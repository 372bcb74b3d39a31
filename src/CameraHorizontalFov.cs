/*
 * Unity's fieldOfView is vertical, so each frame, even in the editor, it is set to
 * HorizontalFieldOfView divided by aspect; 90 at 16:9 gives about 50.6.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraHorizontalFov : MonoBehaviour
{
    public float HorizontalFieldOfView = 90;

    public void Update()
    {
        this.GetComponent<Camera>().fieldOfView = HorizontalFieldOfView / this.GetComponent<Camera>().aspect;
    }
}
