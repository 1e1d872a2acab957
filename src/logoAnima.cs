/*
 * Makes a logo bob and rock each frame using sine waves of elapsed time.
 */
using System;
using UnityEngine;

[Serializable]
public class logoAnima : MonoBehaviour
{
    public float time;

    public Transform logoT;

    public virtual void Start()
    {
        time = 0;
    }

    public virtual void Update()
    {
        time += Time.deltaTime;
        Vector3 position = logoT.localPosition;
        // Height sways within ±0.005 units at 2.5 rad/s.
        position.y = 0.005f * Mathf.Sin(2.5f * time);
        logoT.localPosition = position;
        Vector3 euler = logoT.localEulerAngles;
        // Tilts within ±1 degree around z, slightly slower than the bob.
        euler.z = Mathf.Sin(2 * time);
        logoT.localEulerAngles = euler;
    }
}
