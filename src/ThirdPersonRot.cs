/*
 * Rotates this object from a two-finger touch drag and moves the main camera with the scroll
 * wheel, keeping pitch in [-90, 0] and yaw in [-90, 90]; PropStat and PropInfo are the records
 * ODataClient fills.
 */
using System;
using UnityEngine;

public class ThirdPersonRot : MonoBehaviour
{
    float rotX;
    float rotY;

    void Start()
    {
        rotX = -16;
    }

    void Update()
    {
        // hotControl == 0 skips rotation while a GUI control holds the input.
        if (Input.touchCount > 1 && GUIUtility.hotControl == 0)
        {
            Vector2 rotRate = Input.touches[0].deltaPosition;
            rotX += rotRate.y / 2f;
            rotY -= rotRate.x / 2f;
        }

        rotX = Mathf.Clamp(rotX, -90, 0);
        rotY = Mathf.Clamp(rotY, -90, 90);

        transform.localRotation = Quaternion.Euler(rotX, 0, 0) * Quaternion.Euler(0, rotY, 0);

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        Transform camTransform = Camera.main.transform;
        Vector3 dir = camTransform.position.normalized;
        // The camera moves along the line from the world origin; positive scroll moves it toward
        // the origin.
        camTransform.position += dir * scroll * -4;
    }
}

public class PropStat
{
    public string ValueMin { get; set; }
    public string ValueMax { get; set; }
    public int Count { get; set; }
}

public class PropInfo
{
    public string Name { get; set; }
    public string Type { get; set; }
}
