/*
 * Each frame the child copies its parent's HorizontalFieldOfView; both objects need a
 * CameraHorizontalFov.
 */
using UnityEngine;

public class CameraHorizontalFovFollow : MonoBehaviour
{
    public void Update()
    {
        GetComponent<CameraHorizontalFov>().HorizontalFieldOfView = transform.parent.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
    }
}
