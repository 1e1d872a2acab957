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
        float a;
        Vector3 l;
        float x;
        Vector3 y;
        float z;
        // Height swings within ±0.005 units at 2.5 rad/s while the tilt swings within ±1 degree at
        // 2 rad/s, so the two motions drift out of phase.
        time += Time.deltaTime;
        l = logoT.localPosition;
        l.y = z = (a = 0.005f * Mathf.Sin(2.5f * time));
        logoT.localPosition = l;
        x = Mathf.Sin(2 * time);
        y = logoT.localEulerAngles;
        y.z = x;
        logoT.localEulerAngles = y;
    }
}
