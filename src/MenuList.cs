/*
 * Serializable menu data: a named list with a process value and buttons, each holding materials, a
 * texture and a placement.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MenuList
{
/// <summary>
/// New lists start with process 888.
/// </summary>
public MenuList() { process = 888; }

    public string name;

    public int process;

    public UnityScript.Lang.Array makeList;

    public Menus[] buttons;
}

[Serializable]
public class Menus
{
    public string name;

    public Material mat;

    public Material matLock;

    public Texture2D text;

    public Vector3 pos;

    public Transform trans;
}
