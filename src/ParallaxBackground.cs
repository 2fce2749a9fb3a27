/*
 * Shifts this object each LateUpdate by the main camera's movement since the last frame, times the
 * per-axis factors: 1 moves with the camera, 0 stays put in the world.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
    public float parallaxFactorX = 0.5f;
    public float parallaxFactorY = 0.5f;

    private Transform cam;
    private Vector3 lastCamPos;

    void Start()
    {
        cam = Camera.main.transform;
        lastCamPos = cam.position;
    }

    void LateUpdate()
    {
        Vector3 delta = cam.position - lastCamPos;
        transform.position += new Vector3(
            delta.x * parallaxFactorX,
            delta.y * parallaxFactorY,
            0
        );

        lastCamPos = cam.position;
    }

}
