/*
 * Runs the optional onDestroy callback when Unity destroys this component.
 */
using System;
using UnityEngine;
public class ApplicationHandle:MonoBehaviour
{
    public Action onDestroy;
    public delegate void Action();

    void OnDestroy()
    {
        if (onDestroy != null)
            onDestroy();
    }
}
