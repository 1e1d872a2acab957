/*
 * Serializable texture tiling and offset pair.
 */
using System;
using UnityEngine;

[Serializable]
public class matSet
{
    public Vector2 tiling;

    public Vector2 offset;
}
